using JALLATIX.CU.Entity;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.OCX;
using JALLATIX.EIVS.Contract;
using System.ServiceModel;
using System.Windows.Forms;

namespace JALLATIX.CU.RemoteService
{
    /// <summary>
    /// PerSession gives each client channel its own instance, so the wall ID stored below belongs
    /// to one session and is lost when that session ends.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class TVWallPlayerWindowService : PlayerWindowService
    {
        /// <summary>
        /// Set only by IVS_OCX_SetTVWallWndLayout; it stays 0 until that call is made in this
        /// session.
        /// </summary>
        private uint TVWallID;
        /// <summary>
        /// 设置实况电视墙显示布局
        /// </summary>
        /// <param name="ulTVWallID">电视墙ID</param>
        /// <returns></returns>
        public override int IVS_OCX_SetTVWallWndLayout(uint ulTVWallID)
        {
            // The ID is stored before the base call, so it is kept even if the base layout call
            // fails.
            TVWallID = ulTVWallID;
            return base.IVS_OCX_SetTVWallWndLayout(ulTVWallID);
        }

        /// <summary>
        /// These overrides only forward to the base class. They give one place to add wall-specific
        /// handling without changing the contract the client calls.
        /// </summary>
        public override int IVS_OCX_StartDisasterRecoveryPlayBack(string pCameraCode, string pPlaybackParam, int lWndID)
        {
            return base.IVS_OCX_StartDisasterRecoveryPlayBack(pCameraCode, pPlaybackParam, lWndID);
        }
        /// <summary>
        /// 开始PU热备回放操作
        /// </summary>
        /// <param name="pCameraCode">相机编码</param>
        /// <param name="pPlaybackParam">不同业务相关的数据结构参数,XML格式,具体参考后面数据结构的描述</param>
        /// <param name="lWndID">播放窗口ID</param>
        /// <returns>回放句柄,用于控制回放</returns>
        public override int IVS_OCX_StartPUPlayBack(string pCameraCode, string pPlaybackParam, int lWndID)
        {
            return base.IVS_OCX_StartPUPlayBack(pCameraCode, pPlaybackParam, lWndID);
        }

        public override int IVS_OCX_StartSyncPlay(string pSyncPlayInfo)
        {
            return base.IVS_OCX_StartSyncPlay(pSyncPlayInfo);
        }

        public override int IVS_OCX_StartPlatformPlayBack(string pCameraCode, string pPlaybackParam, int lWndID)
        {
            return base.IVS_OCX_StartPlatformPlayBack(pCameraCode, pPlaybackParam, lWndID);
        }

        /// <summary>
        /// 开始NVR录像回放
        /// </summary>
        /// <param name="pDomainCode">域编码</param>
        /// <param name="pNVRCode">NVR设备编码</param>
        /// <param name="pCameraCode">相机编码</param>
        /// <param name="pPlaybackParam">参考数据结构中的IVS_NVR_PLAYBACK_PARAM结构</param>
        /// <param name="lWndID">播放窗口ID</param>
        /// <returns>参考返回值相关部分</returns>
        public override int IVS_OCX_StartBackupPlayBack(string pDomainCode, string pNVRCode, string pCameraCode, string pPlaybackParam, int lWndID)
        {
            return base.IVS_OCX_StartBackupPlayBack(pDomainCode, pNVRCode, pCameraCode, pPlaybackParam, lWndID);
        }

        public override int IVS_OCX_StopBackuplayBackTVWall(uint ulTVWallID, uint ulWndID)
        {
            return base.IVS_OCX_StopBackuplayBackTVWall(ulTVWallID, ulWndID);
        }
        public override int IVS_OCX_StartRealPlay(string pMediaPara, string pCameraCode, int lWndID, int transId)
        {
            return base.IVS_OCX_StartRealPlay(pMediaPara, pCameraCode, lWndID, transId);
        }

        /// <summary>
        /// 停止电视墙上平台录像回放
        /// </summary>
        /// <param name="ulWndID"></param>
        /// <param name="ulTVWallID"></param>
        /// <returns></returns>
        public override int IVS_OCX_StopPlatformPlayBackTVWall(uint ulTVWallID, uint ulWndID)
        {
            return base.IVS_OCX_StopPlatformPlayBackTVWall(ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StopPUPlayBackTVWall(uint ulTVWallID, uint ulWndID)
        {
            return base.IVS_OCX_StopPUPlayBackTVWall(ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StopSyncPlayTVWall(uint ulTVWallID)
        {
            return base.IVS_OCX_StopSyncPlayTVWall(ulTVWallID);
        }

        public override int IVS_OCX_StopTvuRealPlay(uint ulTVWallID, uint ulWndID)
        {
            return base.IVS_OCX_StopTvuRealPlay(ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StopBackupPlayBack(int lWndID)
        {
            return base.IVS_OCX_StopBackupPlayBack(lWndID);
        }

        public override int IVS_OCX_StopDisasterRecoveryPlayBack(int lWndID)
        {
            return base.IVS_OCX_StopDisasterRecoveryPlayBack(lWndID);
        }

        public override int IVS_OCX_StopPlatformPlayBack(int lWndID)
        {
            return base.IVS_OCX_StopPlatformPlayBack(lWndID);
        }

        public override int IVS_OCX_StopPUPlayBack(int lWndID)
        {
            return base.IVS_OCX_StopPUPlayBack(lWndID);
        }

        public override int IVS_OCX_StopRealPlay(int lWndID)
        {
            return base.IVS_OCX_StopRealPlay(lWndID);
        }

        public override int IVS_OCX_StopSyncPlay()
        {
            return base.IVS_OCX_StopSyncPlay();
        }

        public override int IVS_OCX_SetWndType(uint ulWndID, uint ulType)
        {
            return base.IVS_OCX_SetWndType(ulWndID, ulType);
        }

        /// <summary>
        /// 电视墙事件提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void _winVideoPlayer_IvsWindowEvent(object sender, IVSOcxEventArgs e)
        {
            base._winVideoPlayer_IvsWindowEvent(sender, e);
            // The base handler has already run, so anything added here comes after the normal
            // window event processing.
            switch (e.Args.lEventType)
            {
                case 10057:
                    // The returned node is discarded. Content that is not well-formed XML makes
                    // LoadXml throw inside this event handler.
                    GetValue(e.Args.pEventContent, "/Content/WndID");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses the whole event content on each call; returns null when the path matches no node.
        /// </summary>
        private System.Xml.XmlNode GetValue(string pSource, string pPath)
        {
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(pSource);
            return xml.SelectSingleNode(pPath);
        }
        protected override void Dispose(bool disposing)
        {
            // The clear event is raised before base disposal, so listeners can still use this
            // instance. The hash code string identifies which session is being cleared.
            OcxStaticEvent.RaiseTVWallClearEvent(this, this.GetHashCode().ToString());
            base.Dispose(disposing);
        }
    }
}
