namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// A daily time span of a plan, "HH:mm:ss" to "HH:mm:ss", both ends included.
    /// </summary>
    public class TimeInfo
    {
        public string StartTime { get; set; }

        public string EndTime { get; set; }
    }
}
