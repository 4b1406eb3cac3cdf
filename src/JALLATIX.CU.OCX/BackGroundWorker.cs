using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using JALLATIX.CU.CommonBusiness;
using JALLATIX.CU.Entity;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.EIVS.CoreService;

namespace JALLATIX.CU.OCX
{
    /// <summary>
    /// Process-wide state of the helper process: the platform login, the watch on the main
    /// client's process, the player windows and the TV-wall sequence messages to the main process.
    /// </summary>
    public static class BackGroundWorker
    {
        private const int HostProcessCheckInterval = 1000;

        private static int hostProcessPid;

        private static System.Threading.Timer hostProcessTimer;

        public static readonly OcxPool OcxPool = new OcxPool();

        /// <summary>
        /// The login the main client handed over (SetLoginUserInfo or a successful IVS_OCX_Login).
        /// </summary>
        public static LoginInfo CurrentLoginInfo { get; set; }

        public static bool IsLoginSuccess { get; private set; }

        public static string KmcKey
        {
            get { return SingletonObj.KmcKey; }
        }

        /// <summary>
        /// The sessions that relay TV-wall sequence messages to the main process.
        /// </summary>
        public static event EventHandler<TvWallSeQuenceEventArgs> OnTvWallSequenceCallback;

        public static bool CanSendDataToMainProcess
        {
            get { return OnTvWallSequenceCallback != null; }
        }

        /// <summary>
        /// The main client's process. While it is set the process ends once that process is gone.
        /// </summary>
        public static int HostProcessPid
        {
            get
            {
                return hostProcessPid;
            }
            set
            {
                hostProcessPid = value;
                CloseKeepAliveProcess();
                hostProcessTimer = new System.Threading.Timer(CheckHostProcess, value, HostProcessCheckInterval, HostProcessCheckInterval);
            }
        }

        /// <summary>
        /// Stops watching the main client's process.
        /// </summary>
        public static void CloseKeepAliveProcess()
        {
            var timer = Interlocked.Exchange(ref hostProcessTimer, null);
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Logs the process-wide control in with CurrentLoginInfo (a domain name selects the domain
        /// login); the password is decrypted with the key first.
        /// </summary>
        public static bool Login()
        {
            var info = CurrentLoginInfo;
            if (info == null)
            {
                LogService.Error("BackGroundWorker Login: no login info");
                return false;
            }
            var ocx = IVSSdk.OcxInstance;
            string password = ocx.IVS_OCX_Aes256CbcDecodeEx(info.LoginPassword, KmcKey);
            string result = string.IsNullOrEmpty(info.DomainName)
                ? ocx.IVS_OCX_Login(info.LoginName, password, info.LoginIp, (uint)info.LoginPort, 3)
                : ocx.IVS_OCX_WinUserLogin(info.LoginName, password, info.LoginIp, (uint)info.LoginPort, info.DomainName, string.IsNullOrEmpty(info.LoginPassword) ? 1u : 2u, 3);
            try
            {
                IsLoginSuccess = (string)XElement.Parse(result).Element("ResultCode") == "0";
            }
            catch (Exception ex)
            {
                LogService.Error("BackGroundWorker Login: " + result, ex);
                IsLoginSuccess = false;
            }
            LogService.Info("BackGroundWorker Login result is " + IsLoginSuccess);
            return IsLoginSuccess;
        }

        /// <summary>
        /// Ends the hidden message loop; the start then stops the plan thread and the process ends.
        /// </summary>
        public static void Exit()
        {
            LogService.Info("BackGroundWorker Exit");
            Application.Exit();
        }

        public static void SendTvWallSeqenceEventData(TvWallSequenceEntity data)
        {
            var handler = OnTvWallSequenceCallback;
            if (handler != null)
            {
                handler(null, new TvWallSeQuenceEventArgs(data));
            }
        }

        private static void CheckHostProcess(object pid)
        {
            try
            {
                using (var process = Process.GetProcessById((int)pid))
                {
                    if (!process.HasExited)
                    {
                        return;
                    }
                }
            }
            catch (ArgumentException)
            {
                // No process has that id any more.
            }
            LogService.Info("BackGroundWorker host process " + pid + " is gone");
            CloseKeepAliveProcess();
            Exit();
        }
    }
}
