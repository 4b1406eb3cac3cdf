/*
 * Only constants: each name maps to a distinct five-digit string, and the values run from 11000 to
 * 11022 without gaps, in declaration order.
 */
namespace JALLATIX.CU.Entity
{
    /// <summary>
    /// The client's result codes for failed player calls, as numeric text.
    /// </summary>
    public static class CuResultCode
    {
        /// <summary>
        /// These are const, so their text is copied into each assembly that uses them at compile
        /// time; changing a value needs those assemblies rebuilt.
        /// </summary>
        public const string OcxException = "11000";
        /// <summary>
        /// Start and stop codes of one replay kind sit next to each other, start first: 11001 and
        /// 11002 here, 11021 and 11022 for the last pair.
        /// </summary>
        public const string StartPlatReplayFaild = "11001";
        public const string StopPlatReplayFaild = "11002";
        public const string GetReplayTimeFaild = "11003";
        public const string SetReplayTimeFaild = "11004";
        public const string StartRestoreReplayFaild = "11005";
        public const string StopRestoreReplayFaild = "11006";
        public const string StartBackupReplayFaild = "11007";
        public const string StopBackupReplayFaild = "11008";
        public const string SwitchWatermarkFaild = "11009";
        public const string StartLocalReplayFaild = "11010";
        public const string StopLocalReplayFaild = "11011";
        public const string SearchServerRecordFaild = "11012";
        public const string EnterFullDisplayFaild = "11013";
        public const string EnterNormalDisplayFaild = "11014";
        public const string PauseReplayFaild = "11015";
        public const string ResumeReplayFaild = "11016";
        public const string SingleFrameReplayFaild = "11017";
        public const string SetReplaySpeedFaild = "11018";
        public const string StartSyncReplayFaild = "11019";
        public const string StopSyncReplayFaild = "11020";
        public const string StartPuReplayFaild = "11021";
        public const string StopPuReplayFaild = "11022";
    }
}
