namespace JALLATIX.CU.Entity
{
    /// <summary>
    /// The client's local alarm settings, as SetAlarmParam hands them over.
    /// </summary>
    public class AlarmLocalConfig
    {
        /// <summary>
        /// Whether sequences may take panes that show an alarm.
        /// </summary>
        public bool CanPlayAlarmPane { get; set; }
    }
}
