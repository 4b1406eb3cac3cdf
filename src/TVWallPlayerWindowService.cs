/*
 * Serves the player contract for the TV-wall process, one instance per client session, passing
 * every call to PlayerWindowService and returning its result unchanged. Some calls start or stop
 * play on a wall pane, start or stop sync play on a wall, or change a pane's status. For these, a
 * return of 0 makes Notify call an OcxStaticEvent handler with a TVWallRunningEntity naming this
 * session, the wall, the pane and the kind of play. The session is named by the string of this
 * instance's hash code, and Dispose raises the clear event with the same string. Whatever records
 * these events can then drop the panes of a session that ends.
 */
using System;
using JALLATIX.CU.Entity;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.Entity.Enums;
using JALLATIX.CU.OCX;
using JALLATIX.EIVS.Contract;
using System.ServiceModel;
using System.Windows.Forms;

namespace JALLATIX.CU.RemoteService
{
    /// <summary>
    /// PerSession gives each client channel its own instance, and with it its own hash-code id in
    /// Notify and Dispose.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class TVWallPlayerWindowService : PlayerWindowService
    {
        private uint TVWallID;
        /// <summary>
        /// 设置实况电视墙显示布局
        /// </summary>
        /// <param name="ulTVWallID">电视墙ID</param>
        /// <returns></returns>
        public override int IVS_OCX_SetTVWallWndLayout(uint ulTVWallID)
        {
            TVWallID = ulTVWallID;
            return base.IVS_OCX_SetTVWallWndLayout(ulTVWallID);
        }

        /// <summary>
        /// These overrides give one place to add wall-specific handling without changing the
        /// contract the client calls. Starts and stops on wall panes also tell OcxStaticEvent.
        /// </summary>
        public override int IVS_OCX_StartDisasterRecoveryPlayBack(string pCameraCode, string pPlaybackParam, int lWndID)
        {
            // Starts and stops that name only a local window carry no wall ID, so these overrides
            // return the base result without reporting anything.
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
            // As with every reported call, the event is raised only when the base call returns 0;
            // a failed stop leaves the pane as it was recorded before.
            return Notify(base.IVS_OCX_StopBackuplayBackTVWall(ulTVWallID, ulWndID), OcxStaticEvent.StopTVWallEvent, ulTVWallID, ulWndID);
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
            return Notify(base.IVS_OCX_StopPlatformPlayBackTVWall(ulTVWallID, ulWndID), OcxStaticEvent.StopTVWallEvent, ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StopPUPlayBackTVWall(uint ulTVWallID, uint ulWndID)
        {
            return Notify(base.IVS_OCX_StopPUPlayBackTVWall(ulTVWallID, ulWndID), OcxStaticEvent.StopTVWallEvent, ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StopSyncPlayTVWall(uint ulTVWallID)
        {
            // Stopping sync play reports one event for the whole wall, with pane 0 and IsSync set,
            // rather than one per window.
            return Notify(base.IVS_OCX_StopSyncPlayTVWall(ulTVWallID), OcxStaticEvent.SyncStopTVWallEvent, ulTVWallID, 0, isSync: true);
        }

        public override int IVS_OCX_StopTvuRealPlay(uint ulTVWallID, uint ulWndID)
        {
            return Notify(base.IVS_OCX_StopTvuRealPlay(ulTVWallID, ulWndID), OcxStaticEvent.StopTVWallEvent, ulTVWallID, ulWndID);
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

        public override int IVS_OCX_StartRealPlayTVWall(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID, uint transId)
        {
            // IsReal is set for live play, Tvu live play and patrol starts; the playback starts
            // below leave it false.
            return Notify(base.IVS_OCX_StartRealPlayTVWall(ulTVWallID, pCameraCode, pRealplayParam, ulWndID, transId), OcxStaticEvent.PlayTVWallEvent, ulTVWallID, ulWndID, true);
        }

        public override int IVS_OCX_StopRealPlayTVWall(uint ulTVWallID, uint ulWndID)
        {
            return Notify(base.IVS_OCX_StopRealPlayTVWall(ulTVWallID, ulWndID), OcxStaticEvent.StopTVWallEvent, ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StartTvuRealPlay(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID, uint transId)
        {
            return Notify(base.IVS_OCX_StartTvuRealPlay(ulTVWallID, pCameraCode, pRealplayParam, ulWndID, transId), OcxStaticEvent.PlayTVWallEvent, ulTVWallID, ulWndID, true);
        }

        public override int IVS_OCX_StartRealPlayTVWallPatrol(uint ulTVWallID, string pCameraList, string pRealplayParam, uint ulWndID, uint transId)
        {
            return Notify(base.IVS_OCX_StartRealPlayTVWallPatrol(ulTVWallID, pCameraList, pRealplayParam, ulWndID, transId), OcxStaticEvent.PlayTVWallEvent, ulTVWallID, ulWndID, true);
        }

        public override int IVS_OCX_StartPlatformPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID)
        {
            return Notify(base.IVS_OCX_StartPlatformPlayBackTVWall(ulTVWallID, pCameraCode, pPlaybackParam, ulWndID), OcxStaticEvent.PlayTVWallEvent, ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StartPlatformPlayBackTVWall_Async(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID, uint ulTransID)
        {
            // The async variants report on the immediate return code, the same as their
            // synchronous forms.
            return Notify(base.IVS_OCX_StartPlatformPlayBackTVWall_Async(ulTVWallID, pCameraCode, pPlaybackParam, ulWndID, ulTransID), OcxStaticEvent.PlayTVWallEvent, ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StopPlatformPlayBackTVWall_Async(uint ulTVWallID, uint ulWndID)
        {
            return Notify(base.IVS_OCX_StopPlatformPlayBackTVWall_Async(ulTVWallID, ulWndID), OcxStaticEvent.StopTVWallEvent, ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StartBackupPlayBackTVWall(uint ulTVWallID, string pDomainCode, string pNvrCode, string pCameraCode, string pPlaybackParam, uint ulWndID)
        {
            return Notify(base.IVS_OCX_StartBackupPlayBackTVWall(ulTVWallID, pDomainCode, pNvrCode, pCameraCode, pPlaybackParam, ulWndID), OcxStaticEvent.PlayTVWallEvent, ulTVWallID, ulWndID);
        }

        public override int IVS_OCX_StartPUPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID)
        {
            return Notify(base.IVS_OCX_StartPUPlayBackTVWall(ulTVWallID, pCameraCode, pPlaybackParam, ulWndID), OcxStaticEvent.PlayTVWallEvent, ulTVWallID, ulWndID);
        }

        /// <summary>
        /// A sync playback takes every window (WndID) that its info names.
        /// </summary>
        public override int IVS_OCX_StartSyncPlayTVWall(uint ulTVWallID, string pSyncPlayInfo)
        {
            int iRet = base.IVS_OCX_StartSyncPlayTVWall(ulTVWallID, pSyncPlayInfo);
            // Windows are reported only after the base call returns 0; on any other result
            // pSyncPlayInfo is not parsed.
            if (iRet == 0)
            {
                var xml = new System.Xml.XmlDocument();
                xml.LoadXml(pSyncPlayInfo);
                // //WndID matches every WndID element at any depth. Example: info holding WndID 2
                // and 5 gives two SyncPlayTVWallEvent calls, with PaneID 2 and 5 and IsSync true;
                // info without any gives none.
                foreach (System.Xml.XmlNode wnd in xml.SelectNodes("//WndID"))
                {
                    // Malformed XML in LoadXml, or a non-numeric WndID in uint.Parse, throws to
                    // the caller after the base call has returned 0, and windows after the failing
                    // one are not reported.
                    Notify(iRet, OcxStaticEvent.SyncPlayTVWallEvent, ulTVWallID, uint.Parse(wnd.InnerText), isSync: true);
                }
            }
            return iRet;
        }

        /// <summary>
        /// A pane set into the alarm status is recorded as an alarm pane; any other status ends it.
        /// </summary>
        public override int IVS_OCX_SetTVWallPaneStatus(uint ulTVWallID, uint ulPaneID, uint ulPaneStatus)
        {
            // The handler is chosen before the base call; Notify raises it only if that call
            // returns 0, with the pane ID in PaneID and IsAlarm set.
            var handler = ulPaneStatus == (uint)TVWallPaneStatus.Alarm ? OcxStaticEvent.TVWallAlarmSetEvent : OcxStaticEvent.TVWallAlarmRemoveEvent;
            return Notify(base.IVS_OCX_SetTVWallPaneStatus(ulTVWallID, ulPaneID, ulPaneStatus), handler, ulTVWallID, ulPaneID, isAlarm: true);
        }

        /// <summary>
        /// Tells the process's record of wall panes what this session did on one, once the player
        /// has taken the call. The session's hash code is its id there.
        /// </summary>
        private int Notify(int iRet, Action<object, TVWallRunningEntity> handler, uint ulTVWallID, uint ulWndID, bool isReal = false, bool isSync = false, bool isAlarm = false)
        {
            // Where a caller names the handler inline after the base call, C# evaluates arguments
            // left to right, so the handler is read once that call has returned. A null handler
            // raises nothing.
            if (iRet == 0 && handler != null)
            {
                // In an unchecked context, the C# default, the casts wrap: wall ID 4294967295
                // becomes -1. OcxID is the same string Dispose sends, for example "46104728".
                handler(this, new TVWallRunningEntity { OcxID = GetHashCode().ToString(), TVWallID = (int)ulTVWallID, PaneID = (int)ulWndID, IsReal = isReal, IsSync = isSync, IsAlarm = isAlarm });
            }
            return iRet;
        }

        /// <summary>
        /// 电视墙事件提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void _winVideoPlayer_IvsWindowEvent(object sender, IVSOcxEventArgs e)
        {
            // The base handler runs first for every event, so this override only adds to it.
            base._winVideoPlayer_IvsWindowEvent(sender, e);
            switch (e.Args.lEventType)
            {
                case 10057:
                    // For this event type, a pEventContent that is not well-formed XML makes
                    // LoadXml throw after the base handler has run.
                    GetValue(e.Args.pEventContent, "/Content/WndID");
                    break;
                default:
                    break;
            }
        }

        private System.Xml.XmlNode GetValue(string pSource, string pPath)
        {
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(pSource);
            // Returns null when nothing matches the path.
            return xml.SelectSingleNode(pPath);
        }
        protected override void Dispose(bool disposing)
        {
            // Raised before base disposal, with the same id string Notify used, on every call
            // whatever the value of disposing.
            OcxStaticEvent.RaiseTVWallClearEvent(this, this.GetHashCode().ToString());
            base.Dispose(disposing);
        }
    }
}
