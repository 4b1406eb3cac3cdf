using System;
using System.Threading;
using AxIVS_OCXPlayer;

namespace JALLATIX.CU.CommonBusiness.MediaPlayer
{
    /// <summary>
    /// The player of the TV-wall process: a player control of its own, through which the panes
    /// play on the wall's windows with the process's platform session.
    /// </summary>
    public class TVWallPlayer
    {
        /// <summary>
        /// The real play parameter of wall plays. It has no SmuPass: the process plays with the
        /// platform session it is logged in with.
        /// </summary>
        private const string RealplayParam = "<Content><RealplayParam/></Content>";

        private readonly AxIVS_OCXPlayer.AxIVS_OCXPlayer ocx = new AxIVS_OCXPlayer.AxIVS_OCXPlayer();

        private int transId;

        /// <param name="reportTvWallMsg">Whether OnTvWallEvent reports the control's TV-wall messages.</param>
        public TVWallPlayer(bool reportTvWallMsg)
        {
            if (reportTvWallMsg)
            {
                ocx.IVS_OCX_OnTVWall += Ocx_IVS_OCX_OnTVWall;
            }
        }

        /// <summary>
        /// The control's TV-wall messages (start and stop results on wall windows), as XML text.
        /// </summary>
        public event Action<string> OnTvWallEvent;

        /// <summary>
        /// Gives the control the wall's window layout; returns the control's result code.
        /// </summary>
        public int SetTVWallWndLayout(int tvwallId)
        {
            return ocx.IVS_OCX_SetTVWallWndLayout((uint)tvwallId);
        }

        /// <summary>
        /// The player window ids of a layout cell of the wall, as the control gives them ("3",
        /// "4,5", or "" for an unknown cell).
        /// </summary>
        public string GetPanelWndId(int tvwallId, int windId)
        {
            return ocx.IVS_OCX_GetPaneWndID((uint)tvwallId, (uint)windId);
        }

        /// <summary>
        /// Starts the camera's live video on the wall window; the result arrives as a TV-wall
        /// message. Returns the control's result code.
        /// </summary>
        public int StartRealPlay(int tvwallId, string cameraCode, int wndId)
        {
            return ocx.IVS_OCX_StartRealPlayTVWall_Async((uint)tvwallId, cameraCode, RealplayParam, (uint)wndId, NextTransId());
        }

        /// <summary>
        /// Hands the cameras to the decoder of the wall window, which shows them in turn
        /// (cameraListXml: &lt;Content&gt;&lt;CameraList&gt;&lt;Camera&gt;&lt;CameraCode/&gt;&lt;DwellTime/&gt;…).
        /// </summary>
        public int StartPatrol(int tvwallId, string cameraListXml, int wndId)
        {
            return ocx.IVS_OCX_StartRealPlayTVWallPatrol((uint)tvwallId, cameraListXml, RealplayParam, (uint)wndId, NextTransId());
        }

        /// <summary>
        /// Stops what plays on the wall window; returns the control's result code.
        /// </summary>
        public int StopRealPlay(int tvwallId, int wndId)
        {
            return ocx.IVS_OCX_StopRealPlayTVWall_Async((uint)tvwallId, (uint)wndId);
        }

        private uint NextTransId()
        {
            return (uint)Interlocked.Increment(ref transId);
        }

        private void Ocx_IVS_OCX_OnTVWall(object sender, _DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEvent e)
        {
            Action<string> handler = OnTvWallEvent;
            if (handler != null)
            {
                handler(e.pTVWallMsg);
            }
        }
    }
}
