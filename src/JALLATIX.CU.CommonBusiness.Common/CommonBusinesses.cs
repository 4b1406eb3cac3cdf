using System.Configuration;
using JALLATIX.EIVS.CoreService;

namespace JALLATIX.CU.CommonBusiness.Common
{
    public static class CommonBusinesses
    {
        /// <summary>
        /// Reads the settings file again: the key and the TVU switch are read from it on each use,
        /// the log file and level are applied here.
        /// </summary>
        public static void RefreshLocalNetworkConfig()
        {
            ConfigurationManager.RefreshSection("appSettings");
            LogService.Reload();
        }
    }
}
