using System;
using System.ServiceModel;
using AxIVS_OCXPlayer;
using JALLATIX.EIVS.Contract;
using JALLATIX.EIVS.CoreService;

namespace JALLATIX.CU.OCX
{
    /// <summary>
    /// The process-wide player control that holds the platform login, and the session that asked
    /// (SetCallbackcontext) to receive that control's events.
    /// </summary>
    public static class IVSSdk
    {
        [ThreadStatic]
        private static AxIVS_OCXPlayer.AxIVS_OCXPlayer threadOcxInstance;

        public static OperationContext callbackcontext;

        public static bool IsCallBackContextExist;

        public static AxIVS_OCXPlayer.AxIVS_OCXPlayer OcxInstance { get; private set; }

        /// <summary>
        /// A control of the calling thread's own, for platform calls made off the UI thread.
        /// </summary>
        public static AxIVS_OCXPlayer.AxIVS_OCXPlayer ThreadOcxInstance
        {
            get { return threadOcxInstance ?? (threadOcxInstance = new AxIVS_OCXPlayer.AxIVS_OCXPlayer()); }
        }

        /// <summary>
        /// Makes the process-wide control. Called once at the start, on the UI thread.
        /// </summary>
        public static void Init()
        {
            OcxInstance = new AxIVS_OCXPlayer.AxIVS_OCXPlayer();
            OcxInstance.IVS_OCX_Event += OcxInstance_IVS_OCX_Event;
        }

        private static void OcxInstance_IVS_OCX_Event(object sender, _DIVS_OCXPlayerEvents_IVS_OCX_EventEvent e)
        {
            var context = callbackcontext;
            if (!IsCallBackContextExist || context == null)
            {
                return;
            }
            try
            {
                context.GetCallbackChannel<IOcxPlayerWindowCallback>().OcxPlayer_IVS_OCX_Event(e.lEventType, e.pEventContent);
            }
            catch (Exception ex)
            {
                LogService.Error("IVSSdk callback failed", ex);
            }
        }
    }
}
