namespace JALLATIX.CU.Entity
{
    /// <summary>
    /// A pane that a session (OcxID) plays on: real play, playback, sync playback or an alarm.
    /// </summary>
    public class TVWallRunningEntity
    {
        public string OcxID { get; set; }

        public int TVWallID { get; set; }

        public int PaneID { get; set; }

        public bool IsSync { get; set; }

        public bool IsAlarm { get; set; }

        public bool IsReal { get; set; }
    }
}
