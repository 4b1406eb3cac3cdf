/*
 * Gives the alarm settings CommonAlarmPara holds at each read, so replacements show at once.
 */
using JALLATIX.CU.Common;
using JALLATIX.CU.Entity;

namespace JALLATIX.CU.CommonService
{
    public static class ServiceBase
    {
        public static AlarmLocalConfig AlarmLocalConfig
        {
            get { return CommonAlarmPara.LocalAlarmConfig; }
        }
    }
}
