using JALLATIX.CU.Common;
using JALLATIX.CU.Entity;
using JALLATIX.EIVS.CoreService;
using JALLATIX.EIVS.CoreService.Utils;

namespace JALLATIX.CU.CommonBusiness
{
    public static class CommonAlarmBusiness
    {
        /// <summary>
        /// Replaces the alarm settings with the client's (AlarmLocalConfig XML); other text is
        /// logged and leaves them as they are.
        /// </summary>
        public static void SetAlarmParam(string alarmLocalConfig)
        {
            var config = Serializer.DeserializeToEntity<AlarmLocalConfig>(alarmLocalConfig);
            if (config == null)
            {
                LogService.Error("SetAlarmParam: not an alarm config: " + alarmLocalConfig);
                return;
            }
            CommonAlarmPara.LocalAlarmConfig = config;
        }
    }
}
