using System;
using JALLATIX.CU.Entity;

namespace JALLATIX.CU.OCX
{
    /// <summary>
    /// What the TV-wall sessions do on wall panes, for the process's record of which panes are in
    /// use. The sender is the session, and TVWallRunningEntity.OcxID its hash code as text.
    /// </summary>
    public static class OcxStaticEvent
    {
        public static Action<object, TVWallRunningEntity> PlayTVWallEvent;

        public static Action<object, TVWallRunningEntity> StopTVWallEvent;

        public static Action<object, TVWallRunningEntity> TVWallAlarmSetEvent;

        public static Action<object, TVWallRunningEntity> TVWallAlarmRemoveEvent;

        public static Action<object, TVWallRunningEntity> SyncPlayTVWallEvent;

        public static Action<object, TVWallRunningEntity> SyncStopTVWallEvent;

        /// <summary>
        /// Raised with the session's id when a session ends, so all its entries go.
        /// </summary>
        public static Action<object, string> TVWallClearEvent;

        public static void RaiseTVWallClearEvent(object sender, string ocxId)
        {
            var handler = TVWallClearEvent;
            if (handler != null)
            {
                handler(sender, ocxId);
            }
        }
    }
}
