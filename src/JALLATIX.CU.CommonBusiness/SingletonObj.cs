using System.Configuration;

namespace JALLATIX.CU.CommonBusiness
{
    public static class SingletonObj
    {
        /// <summary>
        /// The display scale last set by any session; every window shown afterwards takes it.
        /// </summary>
        public static int PlayerScaleType { get; set; }

        /// <summary>
        /// The key (64 hex digits) that passwords from the main client are encrypted with, from the
        /// setting KmcKey.
        /// </summary>
        public static string KmcKey
        {
            get { return ConfigurationManager.AppSettings["KmcKey"]; }
        }
    }
}
