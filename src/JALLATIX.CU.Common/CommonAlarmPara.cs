using JALLATIX.CU.Entity;

namespace JALLATIX.CU.Common
{
    /// <summary>
    /// The process's alarm settings; CommonAlarmBusiness.SetAlarmParam replaces them.
    /// </summary>
    public static class CommonAlarmPara
    {
        public static AlarmLocalConfig LocalAlarmConfig = new AlarmLocalConfig();
    }
}
