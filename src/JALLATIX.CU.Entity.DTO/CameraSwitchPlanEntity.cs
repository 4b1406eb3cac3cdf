using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// A sequence plan: it binds a sequence (CameraSwitchID) to a TV wall during its time spans.
    /// </summary>
    [XmlRoot("CameraSwitchPlan")]
    public class CameraSwitchPlanEntity
    {
        public string CameraSwitchID { get; set; }

        public string TVWallID { get; set; }

        public SequencePlanEntity SequencePlanEn { get; set; }

        /// <summary>
        /// Set when a plan sequence is stopped by hand, so the plan is not started again until its
        /// span ends or the day changes.
        /// </summary>
        [XmlIgnore]
        public bool IsTmpPuased { get; set; }

        /// <summary>
        /// True while now lies in one of the plan's spans; startTime is that span. A span whose end
        /// is before its start runs over midnight; a plan without spans is never due.
        /// </summary>
        public bool IsToStarted(DateTime now, out TimeInfo startTime)
        {
            TimeSpan time = new TimeSpan(now.Hour, now.Minute, now.Second);
            startTime = SequencePlanEn == null || SequencePlanEn.TimeList == null ? null : SequencePlanEn.TimeList.FirstOrDefault(span =>
            {
                TimeSpan start = TimeSpan.Parse(span.StartTime);
                TimeSpan end = TimeSpan.Parse(span.EndTime);
                return start <= end ? start <= time && time <= end : start <= time || time <= end;
            });
            return startTime != null;
        }
    }

    public class SequencePlanEntity
    {
        public bool IsEnable { get; set; }

        public List<TimeInfo> TimeList { get; set; }
    }
}
