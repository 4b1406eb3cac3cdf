using System;
using System.Windows.Forms;
using AxIVS_OCXPlayer;

namespace JALLATIX.CU.OCX
{
    /// <summary>
    /// A session's hidden player window: one player control filling a borderless form. The
    /// control's events are raised again as the form's events.
    /// </summary>
    public class frmOCX : Form
    {
        private readonly OcxWrapper ocx = new OcxWrapper { Dock = DockStyle.Fill };

        public event EventHandler<IVSOcxEventArgs> IvsWindowEvent;

        public event EventHandler<IVSOcxEventEventArgs> IVS_OCX_Event;

        public frmOCX()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            CurrentThreadId = AppDomain.GetCurrentThreadId();
            Controls.Add(ocx);
            ocx.IVS_OCX_Windows_Event += Ocx_IVS_OCX_Windows_Event;
            ocx.IVS_OCX_Event += Ocx_IVS_OCX_Event;
        }

        public OcxWrapper OcxWrapper
        {
            get { return ocx; }
        }

        public AxIVS_OCXPlayer.AxIVS_OCXPlayer OcxPlayer
        {
            get { return ocx; }
        }

        public IntPtr WindowHandle
        {
            get { return Handle; }
        }

        /// <summary>
        /// The thread that made the window and runs its messages.
        /// </summary>
        public int CurrentThreadId { get; private set; }

        /// <summary>
        /// Stops what the control plays and stops passing its events on.
        /// </summary>
        public void ReleaseOCX()
        {
            ocx.IVS_OCX_Windows_Event -= Ocx_IVS_OCX_Windows_Event;
            ocx.IVS_OCX_Event -= Ocx_IVS_OCX_Event;
            ocx.IVS_OCX_Cleanup();
        }

        private void Ocx_IVS_OCX_Windows_Event(object sender, _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEvent e)
        {
            var handler = IvsWindowEvent;
            if (handler != null)
            {
                handler(this, new IVSOcxEventArgs(e));
            }
        }

        private void Ocx_IVS_OCX_Event(object sender, _DIVS_OCXPlayerEvents_IVS_OCX_EventEvent e)
        {
            var handler = IVS_OCX_Event;
            if (handler != null)
            {
                handler(this, new IVSOcxEventEventArgs(e));
            }
        }
    }
}
