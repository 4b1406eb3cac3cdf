/*
 * Declares the player operations as a WCF service contract, so the main client calls them across
 * processes through a proxy and the helper runs them. SessionMode.Required means the binding must
 * keep a session for each channel. The CallbackContract makes the channel duplex: the helper
 * reaches the caller back through OperationContext.GetCallbackChannel<IOcxPlayerWindowCallback>,
 * as IVSSdk does when it relays the process-wide control's IVS_OCX_Event. IOcxPlayerWindow derives
 * from this contract, and WCF lets a derived contract use only this callback type or one derived
 * from it. Every parameter and result is a primitive or a string, many of them XML text, so no
 * data contracts are involved.
 */
using System;
using System.ServiceModel;

namespace JALLATIX.EIVS.Contract
{
    /// <summary>
    /// The player control operations that the helper process forwards to its hidden player window
    /// or to the process-wide control.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IOcxPlayerWindowCallback), SessionMode = SessionMode.Required)]
    public interface IOcx
    {
        /// <summary>
        /// No operation sets IsOneWay, so each one is request-reply. The caller's thread waits
        /// until the helper returns, even for void operations such as IVS_OCX_RefreshWnd and
        /// IVS_OCX_KeyEventNotice, and an exception in the helper comes back to the caller as a
        /// fault rather than being lost.
        /// </summary>
        [OperationContract]
        int IVS_OCX_GetMouseWnd();

        /// <summary>
        /// WCF uses the operation and parameter names as the message's action and element names, so
        /// renaming a method or a parameter here changes the wire format. A client built against
        /// the old names sends elements that no longer match, and these are read as default values,
        /// such as 0 for ulDisplayScale, rather than raising an error.
        /// </summary>
        [OperationContract]
        int IVS_OCX_SetDisplayScale(int ulDisplayScale);

        [OperationContract]
        int IVS_OCX_SetTitlebar(int show);

        [OperationContract]
        int IVS_OCX_ShowTitlebar(bool show);

        [OperationContract]
        int IVS_OCX_ShowToolbar(bool show);

        [OperationContract]
        int IVS_OCX_SetWndLayout(uint lWindowsNum);

        /// <summary>
        /// Window ids are uint in the ul-named operations and int in the l-named ones. They are
        /// serialized as unsigned and signed integers, so a value passed between the two forms must
        /// lie between 0 and 2147483647 to mean the same window in both.
        /// </summary>
        [OperationContract]
        uint IVS_OCX_SetActiveWnd(uint wndId);

        [OperationContract]
        uint IVS_OCX_GetSelectWnd();

        /// <summary>
        /// bEnable is an int, like show in IVS_OCX_SetTitlebar, while IVS_OCX_ShowTitlebar and
        /// IVS_OCX_ShowToolbar take a bool. The contract carries the int as given, so values other
        /// than 0 and 1 reach the helper unchanged.
        /// </summary>
        [OperationContract]
        int IVS_OCX_EnableGPU(int bEnable);

        /// <summary>
        /// frmOCX.ReleaseOCX unhooks the form from the control's events before it calls the
        /// control's own IVS_OCX_Cleanup, so nothing the control raises while cleaning up reaches
        /// the form's IvsWindowEvent or IVS_OCX_Event subscribers.
        /// </summary>
        [OperationContract]
        int IVS_OCX_Cleanup();

        [OperationContract]
        int IVS_OCX_Init();

        [OperationContract]
        int IVS_OCX_SetToolbar(uint pToolbar);

        /// <summary>
        /// transId is an int here, while IVS_OCX_StartRealPlayTVWall and
        /// IVS_OCX_StartRealPlay_Async take a uint, so a transaction number carried from one to the
        /// other must fit both ranges.
        /// </summary>
        [OperationContract]
        int IVS_OCX_StartRealPlay(string pMediaPara, string pCameraCode, int lWndID, int transId);

        [OperationContract]
        int IVS_OCX_StartRealPlayTVWall(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID, uint transId);

        [OperationContract]
        int IVS_OCX_StopRealPlayTVWall(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_SetDeviceName(uint ulWindowID, string pDevName);

        [OperationContract]
        int IVS_OCX_SetTvwDeviceName(uint ulWindowID, string pDevName, uint ulStatus);

        [OperationContract]
        int IVS_OCX_GetFreeWnd();

        [OperationContract]
        string IVS_OCX_GetMediaInfo(uint ulWndID);

        [OperationContract]
        int IVS_OCX_StopRealPlay(int lWndID);

        [OperationContract]
        int IVS_OCX_SetWndDrag(uint ulWndID, uint ulEnable);

        [OperationContract]
        int IVS_OCX_EnableDraw(uint ulWindowID);

        [OperationContract]
        int IVS_OCX_DisableDraw(uint ulWindowID);

        [OperationContract]
        int IVS_OCX_SetRelationShip(uint ulWindowID, uint ulGraphicA, uint ulGraphicB, uint ulRelationShipType);

        [OperationContract]
        int IVS_OCX_DeleteGraphics(uint ulWindowID);

        [OperationContract]
        int IVS_OCX_DeleteGraphicsByGroup(uint ulWindowID, uint ulGroupId);

        [OperationContract]
        int IVS_OCX_DeleteGraphicsSelected(uint ulWindowID);

        [OperationContract]
        int IVS_OCX_SelectCancel(uint ulWindowID);

        [OperationContract]
        int IVS_OCX_SelectGraphicByGroup(uint ulWindowID, uint ulGroupId);

        [OperationContract]
        int IVS_OCX_SetIAToolbar(uint dwToolbarBtn);

        [OperationContract]
        int IVS_OCX_DrawGraphics(uint ulWindowID, string pGraphicsXml);

        [OperationContract]
        int IVS_OCX_StopDrawGraphics(uint ulWindowID, uint ulGraphicGroup);

        /// <summary>
        /// Replies such as device and record lists travel as one string inside the reply message.
        /// Their length is bounded by the binding's reader quotas and maximum received message
        /// size, not by this contract, and a reply that is too long makes the call fail on the
        /// client.
        /// </summary>
        [OperationContract]
        string IVS_OCX_QueryDeviceList(uint ulDeviceType, string pReqGetList);

        [OperationContract]
        string IVS_OCX_GetGraphics(uint ulWindowID);

        [OperationContract]
        string IVS_OCX_GetGraphicsByPercent(uint ulWindowID);

        [OperationContract]
        int IVS_OCX_SetGraphicsByPercent(uint ulWindowID, string pGraphicsXml);

        [OperationContract]
        string IVS_OCX_GetGraphicsByGroup(uint ulWindowID, uint ulGroupId);

        [OperationContract]
        int IVS_OCX_SetGraphics(uint ulWindowID, string pGraphicsXml);

        /// <summary>
        /// The control's own IVS_OCX_Login, which BackGroundWorker.Login calls with separate name,
        /// password, address and port, returns XML that is parsed for a ResultCode of "0". This
        /// operation instead takes one string and returns an int.
        /// </summary>
        [OperationContract]
        int IVS_OCX_Login(string logininfo);

        [OperationContract]
        uint IVS_OCX_Set3DPTZ(uint ulWindowID, uint ulStart3D);

        [OperationContract]
        int IVS_OCX_SetTVWallWndLayout(uint ulTVWallID);

        [OperationContract]
        int IVS_OCX_SetTVWallPaneStatus(uint ulTVWallID, uint ulPaneID, uint ulPaneStatus);

        [OperationContract]
        int IVS_OCX_StopTvuRealPlay(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StartTvuRealPlay(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID, uint transId);

        [OperationContract]
        int IVS_OCX_StartRealPlayTVWallPatrol(uint ulTVWallID, string pCameraList, string pRealplayParam, uint ulWndID, uint transId);

        [OperationContract]
        string IVS_OCX_TvuStartPatrol(string reqXml);

        [OperationContract]
        int IVS_OCX_SetWndType(uint ulWndID, uint ulType);

        [OperationContract]
        int IVS_OCX_GetWndType(uint ulWndID);

        [OperationContract]
        int IVS_OCX_IALocusOverly(uint ulWinID, uint ulRuleType, uint ulStartOverly);

        /// <summary>
        /// WCF rejects two operations with the same name in one contract, so a variant needs a new
        /// name, as IVS_OCX_IALocusOverlyEx has with its extra nvrCode, unless OperationContract
        /// sets Name.
        /// </summary>
        [OperationContract]
        int IVS_OCX_IALocusOverlyEx(uint ulWinID, uint ulRuleType, uint ulStartOverly, string nvrCode);

        [OperationContract]
        int IVS_OCX_SetCameraSwitchWnd(uint ulWndID, uint ulStyle);

        [OperationContract]
        int IVS_OCX_Logout();

        [OperationContract]
        void IVS_OCX_RefreshWnd(uint itype);

        [OperationContract]
        string IVS_OCX_GetDecoderList();

        [OperationContract]
        string IVS_OCX_GetDecoderConfig(string pDecoderId);

        [OperationContract]
        int IVS_OCX_SetDecoderConfig(string pConfigXml);

        [OperationContract]
        uint IVS_OCX_StartLocalRecord(string pRecordPara, int lWndID);

        [OperationContract]
        int IVS_OCX_StopLocalRecord(int lWndID);

        [OperationContract]
        int IVS_OCX_LocalSnapshot(int ulWinID);

        [OperationContract]
        string IVS_OCX_GetPanelWndID(int tvwallId, int panelId);

        [OperationContract]
        int IVS_OCX_SetLocalPTZConfig(string ptzparam);

        [OperationContract]
        string IVS_OCX_PtzControl(string pCameraCode, string nvrCode, int lOperateCode, string pControlPara1, string pControlPara2);

        [OperationContract]
        string IVS_OCX_AddCruiseTrack(string newCruiseTrackInfo);

        [OperationContract]
        int IVS_OCX_ShowPaneBar(int wndID, int isVisible);

        [OperationContract]
        string IVS_OCX_SetPaneEMap(int wndID);

        [OperationContract]
        int IVS_OCX_SetWarnState(uint ulWndID, uint ulWarnState, uint ulWarnSeconds);

        [OperationContract]
        string IVS_OCX_StartVoiceTalkback(string pStartTalkPara, string strCameracode);

        [OperationContract]
        int IVS_OCX_StopVoiceTalkback(uint ulTalkBackhandle);

        [OperationContract]
        int IVS_OCX_StartPlatformPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StartPlatformPlayBackTVWall_Async(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID, uint ulTransID);

        [OperationContract]
        int IVS_OCX_StopPlatformPlayBackTVWall_Async(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        string IVS_OCX_GetStreamID(uint ulWndID);

        [OperationContract]
        int IVS_OCX_SetStreamID(uint ulWndID, string pStreamID);

        [OperationContract]
        int IVS_OCX_AdjustSpeed4TVWall(int lWndID);

        [OperationContract]
        int IVS_OCX_StopPlatformPlayBackTVWall(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StartBackupPlayBackTVWall(uint ulTVWallID, string pDomainCode, string pNvrCode, string pCameraCode, string pPlaybackParam, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StopBackuplayBackTVWall(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StartPUPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StopPUPlayBackTVWall(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StartSyncPlayTVWall(uint ulTVWallID, string pSyncPlayInfo);

        [OperationContract]
        int IVS_OCX_StopSyncPlayTVWall(uint ulTVWallID);

        [OperationContract]
        int IVS_OCX_PlayBackPauseTVWall(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_PlayBackResumeTVWall(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_PlaybackFrameStepForwardTVWall(uint ulTVWallID, uint ulWndID);

        [OperationContract]
        int IVS_OCX_StartPlatformPlayBack(string pCameraCode, string pPlaybackParam, int lWndID);

        [OperationContract]
        int IVS_OCX_StopPlatformPlayBack(int lWndID);

        [OperationContract]
        string IVS_OCX_GetPlayBackTime(int lWndID);

        [OperationContract]
        string IVS_OCX_GetMagnifyState(int lWndID);

        [OperationContract]
        int IVS_OCX_SetPlayBackTime(int lWndID, uint ulTime);

        [OperationContract]
        int IVS_OCX_StartDisasterRecoveryPlayBack(string pCameraCode, string pPlaybackParam, int lWndID);

        [OperationContract]
        int IVS_OCX_StopDisasterRecoveryPlayBack(int lWndID);

        [OperationContract]
        int IVS_OCX_StartBackupPlayBack(string pDomainCode, string pNVRCode, string pCameraCode, string pPlaybackParam, int lWndID);

        [OperationContract]
        int IVS_OCX_StopBackupPlayBack(int lWndID);

        [OperationContract]
        int IVS_OCX_VerifyWatermark(int lWndID, uint ulVerifyWatermark);

        [OperationContract]
        int IVS_OCX_StartLocalPlayBack(int lWndID, string pFileName, string pPlaybackParam);

        [OperationContract]
        int IVS_OCX_StopLocalPlayBack(int lWndID);

        [OperationContract]
        string IVS_OCX_QueryRecordList(String pUnifiedQuery);

        [OperationContract]
        int IVS_OCX_FullScreenDisplay();

        [OperationContract]
        int IVS_OCX_NormalScreenDisplay();

        [OperationContract]
        int IVS_OCX_PlayBackPause(int lWndID);

        [OperationContract]
        int IVS_OCX_PlayBackResume(int lWndID);

        [OperationContract]
        int IVS_OCX_PlaybackFrameStepForward(int lWndID);

        [OperationContract]
        int IVS_OCX_PlaybackFrameStepBackward(int lWndID);

        /// <summary>
        /// fSpeed travels as a single-precision float, so a speed such as 0.5 or 2 arrives exactly,
        /// while one such as 0.1 arrives as the nearest float.
        /// </summary>
        [OperationContract]
        int IVS_OCX_SetPlayBackSpeed(int lWndID, float fSpeed);

        [OperationContract]
        int IVS_OCX_StartSyncPlay(string pSyncPlayInfo);

        [OperationContract]
        int IVS_OCX_StopSyncPlay();

        [OperationContract]
        int IVS_OCX_StartPUPlayBack(string pCameraCode, string pPlaybackParam, int lWndID);

        [OperationContract]
        int IVS_OCX_StopPUPlayBack(int lWndID);

        [OperationContract]
        int IVS_OCX_SetVolume(int lWndID, uint ulVolumeValue);

        [OperationContract]
        uint IVS_OCX_GetVolume(int lWndID);

        [OperationContract]
        uint IVS_OCX_PlaySound(int lWndID);

        [OperationContract]
        uint IVS_OCX_SetTitleBarStatus(uint ulWndID, uint ulStatusType, uint ulShow);

        /// <summary>
        /// Because this operation is request-reply, each key notice is a full round trip to the
        /// helper, so a caller that sends one per key press waits for each reply in turn.
        /// </summary>
        [OperationContract]
        void IVS_OCX_KeyEventNotice(uint keyctrl, uint key);

        [OperationContract]
        void IVS_OCX_SetLanguage(string language);

        [OperationContract]
        int IVS_OCX_SetToolbarButtonStatus(int lWndID, uint ulToolbarBtn, uint ulButtonStatus);

        [OperationContract]
        string IVS_OCX_GetGraphicSelected(uint ulWindowID);

        [OperationContract]
        int IVS_OCX_SetSkin(uint skintype);

        [OperationContract]
        int IVS_OCX_EnableExchangePane(uint uStatus);

        [OperationContract]
        int IVS_OCX_ModifyTVWallLayout(string pTVWall);

        [OperationContract]
        int IVS_OCX_SetTVWallTempScenario(string pScenarioXml);

        [OperationContract]
        string IVS_OCX_GetTVWallTempScenario(uint pScenarioID);

        /// <summary>
        /// The _Async suffix is part of the operation's name, not a WCF feature. The call still
        /// blocks until the helper replies, so an asynchronous call on the caller's side needs the
        /// client proxy's own async methods.
        /// </summary>
        [OperationContract]
        int IVS_OCX_StartRealPlay_Async(string pMediaPara, string pCameraCode, int lWndID, uint lTransID);

        [OperationContract]
        int IVS_OCX_StopRealPlay_Async(int wndId);

        [OperationContract]
        int IVS_OCX_GetTVWallAbility(string pDecoderID);

        [OperationContract]
        int IVS_OCX_GetTVWallPortConfig(string pDecoderID);

        [OperationContract]
        int IVS_OCX_SetTVWallPortConfig(string pDecoderID);

        [OperationContract]
        int IVS_OCX_ValidateDecoder(string decoderIP, string userName, string pwd, int port, string vendor);

        [OperationContract]
        string IVS_OCX_AddDecoder(string reqXml);

        [OperationContract]
        int IVS_OCX_ModifyDecoder(string reqXml);

        [OperationContract]
        int IVS_OCX_ChangePlayerLogo(string fileName, int currentSkinValue);

        [OperationContract]
        int IVS_OCX_DeleteDecoder(string code);

        [OperationContract]
        int IVS_OCX_SetPolygonGraphicsByPercent(uint ulWindowID, string pGraphicsXml);

        [OperationContract]
        string IVS_OCX_GetPolygonGraphicsByPercent(uint ulWindowID);

        [OperationContract]
        string IVS_OCX_GetDecoderInfo(string decoderID);

        [OperationContract]
        string IVS_OCX_TvuSwitchScreen(string reqXml);

        [OperationContract]
        string IVS_OCX_TvuGetSwitchScreenNum(string reqXml);

        /// <summary>
        /// An operation added after this one needs its own OperationContract attribute, since WCF
        /// leaves methods without it out of the contract and a client can't call them.
        /// </summary>
        [OperationContract]
        int IVS_OCX_SetProgressionTransmit(bool progressionTransmit, string domainCode);
    }
}
