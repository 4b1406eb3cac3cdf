/*
 * Adds to IOcx the calls a client needs to run the helper itself, so one duplex session carries
 * both kinds of call. The CallbackContract and SessionMode here match those on IOcx, which keeps
 * the inheritance valid for WCF. As in IOcx, no operation is one-way, so every call here also
 * waits for the helper's reply.
 */
using System;
using System.ServiceModel;

namespace JALLATIX.EIVS.Contract
{
    /// <summary>
    /// The contract of the helper process's endpoint: the window, session, TV-wall and sequence
    /// operations, and through IOcx every player control operation.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IOcxPlayerWindowCallback), SessionMode = SessionMode.Required)]
    public interface IOcxPlayerWindow : IOcx
    {
        /// <summary>
        /// The helper watches its host through BackGroundWorker.HostProcessPid. Each assignment
        /// disposes the previous timer and starts a new one that checks once a second. When
        /// GetProcessById finds no process, or finds one that has exited, the helper stops the
        /// timer and leaves its message loop.
        /// </summary>
        [OperationContract]
        void SetPid(int pid);

        /// <summary>
        /// IVSSdk keeps one callbackcontext for the whole process, so the process-wide control's
        /// IVS_OCX_Event goes to a single session at a time, and only while IsCallBackContextExist
        /// is true. A callback that throws is logged and dropped, and the event is not retried.
        /// </summary>
        [OperationContract]
        String SetCallbackcontext();

        [OperationContract]
        bool KeepAlive();

        [OperationContract]
        void CreateWindow();

        [OperationContract]
        int Show(double left, double top, double actualWidth, double actualHeight);

        [OperationContract]
        void CloseWindow();

        /// <summary>
        /// BackGroundWorker.Login decrypts the stored LoginPassword with KmcKey before it logs in,
        /// and it picks the domain login when DomainName is set. It counts the login as successful
        /// only when the reply's ResultCode element is "0", and a reply that can't be parsed counts
        /// as a failure.
        /// </summary>
        [OperationContract]
        bool SetLoginUserInfo(string ocxData);

        [OperationContract]
        void SetWindowMax();

        [OperationContract]
        string GetTvWallLoginUserName();

        [OperationContract]
        void CloseProcess();

        [OperationContract]
        int ChangeUser(string logininfo);

        [OperationContract]
        void SetOcxVisible(bool isvisible);

        [OperationContract]
        bool IsTVWallAlive(int pTVWallId);

        [OperationContract]
        bool SetTVWallStop(int tvwallId);

        [OperationContract]
        void Close();

        /// <summary>
        /// Sequence data reaches the main process only through handlers on
        /// BackGroundWorker.OnTvWallSequenceCallback. While no handler is attached,
        /// CanSendDataToMainProcess is false and SendTvWallSeqenceEventData drops the data.
        /// </summary>
        [OperationContract]
        void RegOnTvWallHandleEvent();

        [OperationContract]
        void UnRegOnTvWallHandleEvent();

        [OperationContract]
        void RunNext(int pTVWallId, string pSequenceId, int pPaneId);

        [OperationContract]
        void RunPre(int pTVWallId, string pSequenceId, int pPaneId);

        [OperationContract]
        void Pause(int pTVWallId, string pSequenceId, int pPaneId);

        [OperationContract]
        void Resume(int pTVWallId, string pSequenceId, int pPaneId);

        [OperationContract]
        void StartSequenceWall(int pTVWallId, string pSequenceId, int pPaneId);

        [OperationContract]
        void StopSequenceWall(int pTVWallId, string pSequenceId, int pPaneId);

        [OperationContract]
        int IsSequenceCell(int pTVWallId, int pPaneId);

        [OperationContract]
        int StartManualSequence(int pTVWallId, string pSequenceId, int pPaneId, int browseType);

        [OperationContract]
        void StopManualSequence(int pTVWallId, string pSequenceId, bool pIsStopTVWallPlay, int pPaneId);

        [OperationContract]
        void StopSequenceWithoutSaveTmpScene(int pTVWallId, string pSequenceId, bool pIsStopTVWallPlay, int pPaneId);

        [OperationContract]
        void SequencePlanChanged();

        [OperationContract]
        void TvWallChanged(int pTVWallId);

        [OperationContract]
        void StopAllSequenceByTvWall(int pTVWallId, bool isSaveTmpScene);

        [OperationContract]
        void StopSelectSequenceByPanelId(int tvwallId, int panelId, bool isCloseVideo);

        [OperationContract]
        void ReportSequenceStatusByTvWallId(int pTVWallId);

        [OperationContract]
        void StartSequenceTimer(int pTVWallId, string pSequenceId, int panelId, bool isAllFailed);

        [OperationContract]
        void SwitchCell(int tvwallId, int srcPanelId, int dstPanelId);

        [OperationContract]
        void SetLiveStatus(string cellID, bool isPlay, bool isVideo);

        [OperationContract]
        bool GetLiveStatus(string cellID);

        [OperationContract]
        void SetReplayStatus(string cellID, bool isPlay, bool isVideo);

        [OperationContract]
        bool GetReplayStatus(string cellID);

        [OperationContract]
        bool IsSequenceRunning(string sequenceId);

        [OperationContract]
        void RefreshDeviceTree(int devicetype, int videoCount);

        [OperationContract]
        void RefreshDomain();

        [OperationContract]
        void RefreshExDomain(string requestMsg);

        [OperationContract]
        int GetCurrentThreadId();

        [OperationContract]
        bool QueryWndIsAlarm(int pTVWallId, int pPanelId);

        [OperationContract]
        bool QueryWndIsUsing(int pTVWallId, int pPanelId);

        [OperationContract]
        bool LongConnection();

        [OperationContract]
        void RestoreSequences();

        [OperationContract]
        void Shutdown();

        [OperationContract]
        int StartSequenceAtPanes(int pTVWallId, string pSequenceId, int[] selectedPanes, int browseType);

        [OperationContract]
        void SetLogLevel(string logLevel);

        [OperationContract]
        void SetAlarmParam(string alarmLocalConfig);

        [OperationContract]
        void RefreshLocalConfig();
    }
}
