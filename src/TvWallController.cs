/*
 * Keeps the client-side state for showing video on TV walls and runs camera sequences on wall
 * panes. A wall's pane list is built from the server layout and the player's window ids, cached in
 * dicCell and overlaid with the wall's temp scene. The panes are then handed to
 * TvWallSequencePlayController objects registered in SequencePlayControllers. PlaySequenceAtPane,
 * PlaySequenceAtPanes and PlayPlanSequence each pick a pane, stop the sequence that held it, build
 * or reuse a controller, run it and report a result code to the main process. Pane lists depend on
 * Player, which CreateTvWallPlayer creates. OCX events separately maintain TVWallRunningList,
 * which the Query methods read to tell whether a pane is busy, in playback or showing an alarm.
 */
using JALLATIX.CU.CommonBusiness;
using JALLATIX.CU.CommonBusiness.MediaPlayer;
using JALLATIX.CU.CommonBusiness.Plan;
using JALLATIX.CU.CommonService;
using JALLATIX.CU.Common;
using JALLATIX.CU.Common.Utils;
using JALLATIX.CU.Common.ViewModel;
using JALLATIX.CU.Entity;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.Entity.Enums;
using JALLATIX.CU.LiveVideo.Business;
using JALLATIX.EIVS.CoreService;
using JALLATIX.EIVS.CoreService.Exceptions;
using JALLATIX.EIVS.CoreService.Utils;
using JALLATIX.CU.OCX;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System;

namespace JALLATIX.CU.RemoteService
{
    /// <summary>
    /// 电视墙的控制类
    /// </summary>
    public class TvWallController
    {
        /// <summary>
        /// The only message type that Player_OnTvWallEvent and DealStartPlayMsg act on; any other
        /// type returned by GetMsgType is dropped without parsing the rest of the message.
        /// </summary>
        private const string Start_Real_Play_TvWall_Msg = "IVS_OCX_MSG_START_REALPLAY_TVWALL";

        private const string Start_Real_Play_Msg = "IVS_OCX_MSG_START_REALPLAY";

        /// <summary>
        /// Compared as a string against ResultCode of a start-play message; any other value,
        /// including "00" or an empty string, marks the pane as not playing.
        /// </summary>
        private const string SuccessRetCode = "0";

        /// <summary>
        /// 存储正在电视墙上回放的通道
        /// </summary>
        public static List<TVWallRunningEntity> TVWallRunningList = new List<TVWallRunningEntity>();

        /// <summary>
        /// Cache of built pane lists keyed by wall id. GetCurCellList fills it and returns the
        /// cached list unless told to reload. UpdateList, DeleteTvWallCellList and TvWallChanged
        /// drop entries so that the next call rebuilds from the server.
        /// </summary>
        private static Dictionary<int, List<TvWallPlayerCell>> dicCell = new Dictionary<int, List<TvWallPlayerCell>>();

        /// <summary>
        /// Shared helper used here for temp scene lookup, for turning the player's window string
        /// into window ids, and for applying scene items to panes.
        /// </summary>
        private static TVWallCommonBusiness tvwallCommon = new TVWallCommonBusiness();

        /// <summary>
        /// Cached wall list. Methods that take a wall id look it up here first and requery the
        /// server once on a miss, so a newly added wall is found without a full UpdateList.
        /// </summary>
        private static List<TVWallInfoEntity> TVWallList = new List<TVWallInfoEntity>();

        /// <summary>
        /// Source of the sequence list, and of plan cleanup when a plan names a wall that is not in
        /// the server's list.
        /// </summary>
        private static readonly SequenceBusiness business = new SequenceBusiness();

        /// <summary>
        /// Sequences known to this process. GetSequeceList replaces the non-temp items on each
        /// refresh and keeps the temp ones.
        /// </summary>
        public static List<SequenceItemViewModel> SequenceItems = new List<SequenceItemViewModel>();

        /// <summary>
        /// 电视墙视频播放状态
        /// </summary>
        private static Dictionary<string, bool> dicTvWallLiveWallStatus = new Dictionary<string, bool>();

        /// <summary>
        /// 电视墙视频播放状态
        /// </summary>
        private static Dictionary<string, bool> dicTvWallLiveVideoStatus = new Dictionary<string, bool>();

        /// <summary>
        /// 电视墙视频回放状态
        /// </summary>
        private static Dictionary<string, bool> dicTvWallReplayWallStatus = new Dictionary<string, bool>();

        /// <summary>
        /// 电视墙视频回放状态
        /// </summary>
        private static Dictionary<string, bool> dicTvWallReplayVideoStatus = new Dictionary<string, bool>();

        /// <summary>
        /// Taken by PlayPlanSequence and GetSequenceControllerByPanelId. Both refresh
        /// SequenceItems, overwrite the static curCellList and reassign a pane's controller, so the
        /// lock keeps one call's pane list and controller choice from being replaced by another
        /// call partway through.
        /// </summary>
        private static object sequenceControllerLock = new object();

        /// <summary>
        /// OCX 电视墙事件
        /// </summary>
        public static void InitOcxEvent()
        {
            // 启动按钮
            OcxStaticEvent.PlayTVWallEvent += new Action<object, TVWallRunningEntity>(OcxStaticEvent_PlayTVWallEvent);

            // 终止按钮
            OcxStaticEvent.StopTVWallEvent += new Action<object, TVWallRunningEntity>(OcxStaticEvent_StopTVWallEvent);

            // 设置报警
            OcxStaticEvent.TVWallAlarmSetEvent += new Action<object, TVWallRunningEntity>(OcxStaticEvent_TVWallAlarmSetEvent);

            // 删除报警
            OcxStaticEvent.TVWallAlarmRemoveEvent += new Action<object, TVWallRunningEntity>(OcxStaticEvent_TVWallAlarmRemoveEvent);

            // 上墙清除
            OcxStaticEvent.TVWallClearEvent += new Action<object, string>(OcxStaticEvent_TVWallClearEvent);

            // 下步同步大屏和小屏
            OcxStaticEvent.SyncPlayTVWallEvent += new Action<object, TVWallRunningEntity>(OcxStaticEvent_SyncPlayTVWallEvent);

            // Sync stop removes entries by wall and sync flag rather than by pane. Each handler is
            // attached with +=, so a second call to InitOcxEvent adds a second subscription for
            // every event.
            OcxStaticEvent.SyncStopTVWallEvent += new Action<object, TVWallRunningEntity>(OcxStaticEvent_SyncStopTVWallEvent);
        }

        /// <summary>
        /// Creates Player on the application dispatcher with a blocking Invoke and subscribes to
        /// its wall events. GetCurCellList calls Player for layouts and window ids, so until this
        /// has run those calls throw and are only logged. When there is no current Application,
        /// nothing is created.
        /// </summary>
        public static void CreateTvWallPlayer()
        {
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                LogService.Debug("CreateTvWallPlayer===>>>begin");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // If the constructor throws, Player keeps its previous value (null on a
                        // first call) and no handler is attached.
                        Player = new TVWallPlayer(true);
                        Player.OnTvWallEvent += Player_OnTvWallEvent;
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(ex);
                    }
                });
                LogService.Debug("CreateTvWallPlayer===>>>end");
            }
            else
            {
                // The message text states the opposite of the failed condition; this branch runs
                // when Application.Current or its Dispatcher is null.
                LogService.Debug("Application.Current!=null or Application.Current.Dispatcher != null");
            }
        }

        /// <summary>
        /// 电视墙播放器事件，处理上墙播放结果
        /// </summary>
        /// <param name="msg"></param>
        private static void Player_OnTvWallEvent(string msg)
        {
            // Runs on a pool task so the player's event thread returns at once. Exceptions,
            // including one from a message whose ResultCode is null, are caught and logged inside
            // the task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    LogService.Info("DealStartPlayMsg Receive event(IVS_OCX_OnTVWall):" + msg);
                    string msgType = TVWallInfoBusiness.GetMsgType(msg);
                    // Only start-real-play-on-wall messages are handled; every other message type
                    // from the player ends here.
                    if (msgType != Start_Real_Play_TvWall_Msg)
                    {
                        return;
                    }
                    // A message that fails to parse into an entity, or that has no StartResult, is
                    // ignored without a log entry.
                    TvWallStartPlayEntity startPlayEntity = Serializer.DeserializeToEntity<TvWallStartPlayEntity>(msg);
                    if (startPlayEntity == null || startPlayEntity.StartResult == null)
                    {
                        return;
                    }
                    startPlayEntity.IsTvWall = true;
                    // WndID names the pane and a ResultCode equal to "0" means it started.
                    // Example: ResultCode "0" for wall 2, window 5 marks pane 5 as playing in
                    // whichever running controller owns it. A message for a pane no sequence owns
                    // changes nothing.
                    SetSequencePanelPlayStatus(startPlayEntity.StartResult.TVWallID, startPlayEntity.StartResult.WndID, startPlayEntity.ResultCode.Equals(SuccessRetCode), true);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex);
                }
            });
        }

        /// <summary>
        /// Single player shared by every wall; CreateTvWallPlayer assigns it.
        /// </summary>
        static TVWallPlayer Player = null;
        /// <summary>电视墙窗口信息集合</summary>
        static List<TvWallPlayerCell> curCellList = null;
        /// <summary>回放轮询线程信息列表</summary>
        static List<TvWallSequencePlayController> sequencePlayControllers = null;
        /// <summary>
        /// Lazily creates the list on first read. PlaySequence adds controllers, and most queries
        /// below filter on IsRunning, so stopped controllers still in the list are skipped.
        /// </summary>
        public static List<TvWallSequencePlayController> SequencePlayControllers
        {
            get
            {
                if (sequencePlayControllers == null)
                {
                    sequencePlayControllers = new List<TvWallSequencePlayController>();
                }
                return sequencePlayControllers;
            }
        }

        /// <summary>
        /// 正在播放电视墙的轮询
        /// </summary>
        /// <param name="sequenceId"></param>
        /// <returns></returns>
        public static bool IsSequenceRunning(string sequenceId)
        {
            try
            {
                LogService.Debug("Enter IsSequenceRunning ");
                // Searches all walls; returns true when any running controller plays this sequence
                // id. A controller whose Sequence is null throws here, and the catch then returns
                // false for the whole query.
                TvWallSequencePlayController controller = SequencePlayControllers.FirstOrDefault(p => p.Sequence.SequenceID.Equals(sequenceId) && p.IsRunning);
                LogService.Debug("Leave IsSequenceRunning ");
                return null != controller;
            }
            catch (Exception ex)
            {
                LogService.Debug("Leave IsSequenceRunning failed");
                LogService.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the first running controller on the wall, in list order, whose GetSelectCell
        /// finds the pane, or null when none does. SetSequencePanelPlayStatus repeats this search
        /// inline.
        /// </summary>
        public static TvWallSequencePlayController GetSelectController(int tvwallId, string sequenceId, int panelId)
        {
            LogService.Debug(string.Format("Enter GetSelectController {0}: {1}: {2}", tvwallId, sequenceId, panelId));
            IList<TvWallSequencePlayController> sequencePlayControllers =
             SequencePlayControllers
                 .Where(p => p.TvWallID == tvwallId && p.IsRunning).ToList();

            foreach (TvWallSequencePlayController item in sequencePlayControllers)
            {
                if (item.GetSelectCell(panelId) != null)
                {
                    LogService.Debug("Leave GetSelectController ");
                    return item;
                }
            }
            LogService.Debug(string.Format("GetSelectController failed, no sequence exist at cell:{0}-{1}", tvwallId, panelId));
            LogService.Debug("Leave GetSelectController ");
            return null;
        }

        /// <summary>
        /// 根据窗格id取消当前窗口的轮询
        /// </summary>
        /// <param name="tvwallId"></param>
        /// <param name="panelId"></param>
        /// <param name="isCloseVideo"></param>
        public static void StopSelectSequenceByPanelId(int tvwallId, int panelId, bool isCloseVideo)
        {
            LogService.Debug(string.Format("Enter GetSelectController {0}", tvwallId));
            // Unlike GetSelectController, this searches stopped controllers too and tests with
            // ContainCell. Only the first match is stopped, after which the loop breaks.
            IList<TvWallSequencePlayController> sequencePlayControllers =
             SequencePlayControllers
                 .Where(p => p.TvWallID == tvwallId).ToList();

            foreach (TvWallSequencePlayController item in sequencePlayControllers)
            {
                if (item.ContainCell(panelId))
                {
                    // isCloseVideo is passed through unchanged, so the caller decides whether the
                    // pane's video is closed along with the sequence.
                    item.Stop(isCloseVideo);
                    break;
                }
            }
            LogService.Info("Leave StopSelectSequenceByPanelId");
        }

        /// <summary>
        /// Stops every running controller whose BrowseType is Normal, on the dispatcher thread with
        /// a blocking Invoke. Controllers of any other browse type keep running. Without a current
        /// Application, nothing is stopped.
        /// </summary>
        public static void StopAllBrowseOnlySequence()
        {
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LogService.Info("Enter StopAllBrowseOnlySequence");
                    // The filter result is copied with ToList before stopping, so the loop does
                    // not enumerate SequencePlayControllers while Stop runs.
                    IList<TvWallSequencePlayController> sequencePlayControllers =
                                SequencePlayControllers
                                    .Where(p => p.IsRunning && p.BrowseType == TVWallBrowseType.Normal).ToList();
                    foreach (TvWallSequencePlayController item in sequencePlayControllers)
                    {
                        item.Stop();
                    }
                    LogService.Info("Leave StopAllBrowseOnlySequence");
                });
            }
            else
            {
                LogService.Info("Application.Current is null or Application.Current.Dispatcher is null");
            }
        }

        /// <summary>
        /// Restarts the timer of each controller that is running, has its timer stopped, and is not
        /// controlled by the decoder (IsControlByDEC). Decoder-controlled controllers are left
        /// alone. Like the stop above, this runs through a blocking dispatcher Invoke.
        /// </summary>
        public static void StartAllWaitSequence()
        {
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LogService.Info("Enter StartAllWaitSequence");
                    IList<TvWallSequencePlayController> sequencePlayControllers =
                                SequencePlayControllers
                                    .Where(p => p.IsRunning && !p.IsRunTimerRunning && !p.IsControlByDEC).ToList();
                    foreach (TvWallSequencePlayController item in sequencePlayControllers)
                    {
                        item.StartTimer();
                    }
                    LogService.Info("Leave StartAllWaitSequence");
                });
            }
            else
            {
                LogService.Info("Application.Current is null or Application.Current.Dispatcher is null");
            }
        }

        /// <summary>
        /// 终止当前电视墙的所有回放上墙
        /// </summary>
        /// <param name="tvwallId"></param>
        /// <param name="isSaveTmpScene"></param>
        public static void StopAllSequenceByTvWall(int tvwallId, bool isSaveTmpScene)
        {
            LogService.Debug(string.Format("Enter StopAllSequenceByTvWall {0}, {1}", tvwallId, isSaveTmpScene));
            // Only running controllers on this wall are stopped; controllers on other walls are
            // untouched.
            IList<TvWallSequencePlayController> sequencePlayControllers =
             SequencePlayControllers
                 .Where(p => p.TvWallID == tvwallId && p.IsRunning).ToList();
            foreach (TvWallSequencePlayController item in sequencePlayControllers)
            {
                // Passes true together with the caller's isSaveTmpScene.
                item.Stop(true, isSaveTmpScene);
            }
            LogService.Info("Leave StopAllSequenceByTvWall");
        }

        /// <summary>
        /// 上报当前电视墙的所有轮询状态
        /// </summary>
        /// <param name="tvwallId"></param>
        public static void ReportAllSequenceStatusByTvWall(int tvwallId)
        {
            LogService.Error(string.Format("Enter ReportAllSequenceStatusByTvWall {0}", tvwallId));
            // Each running controller on the wall reports once, either through the decoder path or
            // through the server path.
            IList<TvWallSequencePlayController> sequencePlayControllers =
             SequencePlayControllers
                 .Where(p => p.TvWallID == tvwallId && p.IsRunning).ToList();
            foreach (TvWallSequencePlayController item in sequencePlayControllers)
            {
                IList<TvWallLivePlayerCell> cells = item.SequenceCells;
                if (cells.Count > 0)
                {
                    // A controller takes the decoder path only when it has at least one cell,
                    // every cell is IsHWSDK, and its first cell's SwitchBrowseType is
                    // DecoderControl. Example: cells [HWSDK, HWSDK] with the first set to
                    // DecoderControl report through ReportDecRequenceStatus; [HWSDK, plain] or an
                    // empty list fall through to ReportStatusByServer.
                    if (cells.All(p => p.IsHWSDK) && cells[0].SwitchBrowseType == TVWallBrowseType.DecoderControl)
                    {
                        // 第三方轮询，上报状态先
                        item.ReportDecRequenceStatus();
                        continue;
                    }
                }
                item.ReportStatusByServer();
            }
            LogService.Info("Leave ReportAllSequenceStatusByTvWall");
        }

        /// <summary>
        /// 设置电视墙窗格播放状态
        /// </summary>
        /// <param name="tvwallId"></param>
        /// <param name="panelId"></param>
        /// <param name="isPlaying"></param>
        public static void SetSequencePanelPlayStatus(int tvwallId, int panelId, bool isPlaying, bool isTvWall)
        {
            try
            {
                LogService.Debug(string.Format("Enter SetSequencePanelPlayStatus {0}: {1}: {2}", tvwallId, panelId, isPlaying));

                // Finds the running controller that owns the pane, using the same test as
                // GetSelectController.
                List<TvWallSequencePlayController> sequencePlayControllers =
                SequencePlayControllers
                    .Where(p => p.TvWallID == tvwallId && p.IsRunning).ToList();

                TvWallSequencePlayController selectController = null;

                foreach (TvWallSequencePlayController item in sequencePlayControllers)
                {
                    if (item.GetSelectCell(panelId) != null)
                    {
                        LogService.Debug("Leave SetSequencePanelPlayStatus null");
                        selectController = item;
                        break;
                    }
                }
                // When no running controller owns the pane, the update is dropped after a debug
                // log.
                if (selectController == null)
                {
                    LogService.Debug(string.Format("SetSequencePanelPlayStatus failed, no sequence exist at cell:{0}-{1}", tvwallId, panelId));
                    return;
                }

                // UpdateCellList receives isPlaying and isTvWall as given. Exceptions are logged
                // and never passed to the caller.
                selectController.UpdateCellList(panelId, isPlaying, isTvWall);
                LogService.Debug("Leave SetSequencePanelPlayStatus ");
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
        }

        /// <summary>
        /// 处理上墙播放结果消息
        /// </summary>
        /// <param name="msg"></param>
        public static void DealStartPlayMsg(string msg)
        {
            // Handles start-play messages passed in by callers the same way Player_OnTvWallEvent
            // does, on a pool task with exceptions logged, but without setting IsTvWall on the
            // parsed entity.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    LogService.Info("DealStartPlayMsg Receive event(IVS_OCX_OnTVWall):" + msg);
                    string msgType = TVWallInfoBusiness.GetMsgType(msg);
                    // Always true; the pane update below is made as a wall result.
                    bool isTvWall = true;
                    if (msgType != Start_Real_Play_TvWall_Msg)
                    {
                        return;
                    }
                    TvWallStartPlayEntity startPlayEntity = Serializer.DeserializeToEntity<TvWallStartPlayEntity>(msg);
                    if (startPlayEntity == null || startPlayEntity.StartResult == null)
                    {
                        return;
                    }
                    // A null ResultCode throws here and is logged by the catch below.
                    SetSequencePanelPlayStatus(startPlayEntity.StartResult.TVWallID, startPlayEntity.StartResult.WndID, startPlayEntity.ResultCode.Equals(SuccessRetCode), isTvWall);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex);
                }
            });
        }


        #region 设置电视墙上墙状态
        /// <summary>
        /// 设置电视墙活动视频状态
        /// </summary>
        /// <param name="cellID">窗格ID</param>
        /// <param name="isPlay">是否播放</param>
        public static void SetLiveStatus(string cellID, bool isPlay, bool isVideo)
        {
            LogService.Debug(string.Format("Enter SetLiveStatus {0}, {1}, {2}", cellID, isPlay, isVideo));
            try
            {
                // A blank cell id is ignored and nothing is stored.
                if (string.IsNullOrWhiteSpace(cellID))
                {
                    LogService.Debug("Leave SetLiveStatus");
                    return;
                }

                // isVideo chooses which map is written: the video map or the wall map. The maps
                // are kept apart so GetLiveStatus can combine them. A write overwrites, so within
                // one map the last call for an id wins.
                if (isVideo)
                {
                    if (dicTvWallLiveVideoStatus.ContainsKey(cellID))
                        dicTvWallLiveVideoStatus[cellID] = isPlay;
                    else
                        dicTvWallLiveVideoStatus.Add(cellID, isPlay);
                }
                else
                {
                    if (dicTvWallLiveWallStatus.ContainsKey(cellID))
                        dicTvWallLiveWallStatus[cellID] = isPlay;
                    else
                        dicTvWallLiveWallStatus.Add(cellID, isPlay);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
            LogService.Debug("Leave SetLiveStatus");
        }

        /// <summary>
        /// 获取电视墙视频状态
        /// </summary>
        /// <param name="cellID">窗格ID</param>
        /// <returns></returns>
        public static bool GetLiveStatus(string cellID)
        {
            LogService.Debug(string.Format("Enter GetLiveStatus {0}", cellID));
            try
            {
                if (string.IsNullOrWhiteSpace(cellID))
                {
                    LogService.Debug("Leave GetLiveStatus");
                    return false;
                }

                bool isPlay = false;
                bool isOnWall = false;

                // A cell id missing from a map counts as false for that map.
                if (dicTvWallLiveVideoStatus.ContainsKey(cellID))
                    isPlay = dicTvWallLiveVideoStatus[cellID];

                if (dicTvWallLiveWallStatus.ContainsKey(cellID))
                    isOnWall = dicTvWallLiveWallStatus[cellID];
                LogService.Debug(string.Format("isPlay:{0}, isOnWall:{1}", isPlay, isOnWall));
                // A cell counts as live when either map marks it. Example: SetLiveStatus("7",
                // true, true) followed by SetLiveStatus("7", false, false) gives isPlay true and
                // isOnWall false, so the result is true.
                return isPlay || isOnWall;
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
            LogService.Debug("Leave GetLiveStatus");
            return false;
        }

        /// <summary>
        /// 设置电视墙回放状态
        /// </summary>
        /// <param name="cellID">窗格ID</param>
        /// <param name="isPlay">是否播放</param>
        public static void SetReplayStatus(string cellID, bool isPlay, bool isVideo)
        {
            LogService.Debug(string.Format("Enter SetReplayStatus {0}, {1}, {2}", cellID, isPlay, isVideo));
            try
            {
                if (string.IsNullOrWhiteSpace(cellID))
                {
                    LogService.Debug("Leave SetReplayStatus");
                    return;
                }

                // Same rules as SetLiveStatus, applied to the two replay maps. These are separate
                // from the live maps, so a cell's live and replay states are set independently.
                if (isVideo)
                {
                    if (dicTvWallReplayVideoStatus.ContainsKey(cellID))
                        dicTvWallReplayVideoStatus[cellID] = isPlay;
                    else
                        dicTvWallReplayVideoStatus.Add(cellID, isPlay);
                }
                else
                {
                    if (dicTvWallReplayWallStatus.ContainsKey(cellID))
                        dicTvWallReplayWallStatus[cellID] = isPlay;
                    else
                        dicTvWallReplayWallStatus.Add(cellID, isPlay);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
            LogService.Debug("Leave SetReplayStatus");
        }

        /// <summary>
        /// 获取电视墙回放状态
        /// </summary>
        /// <param name="cellID">窗格ID</param>
        /// <returns></returns>
        public static bool GetReplayStatus(string cellID)
        {
            LogService.Debug(string.Format("Enter GetReplayStatus {0}", cellID));
            try
            {
                if (string.IsNullOrWhiteSpace(cellID))
                {
                    LogService.Debug("Leave GetReplayStatus");
                    return false;
                }

                bool isPlay = false;
                bool isOnWall = false;

                if (dicTvWallReplayVideoStatus.ContainsKey(cellID))
                    isPlay = dicTvWallReplayVideoStatus[cellID];

                if (dicTvWallReplayWallStatus.ContainsKey(cellID))
                    isOnWall = dicTvWallReplayWallStatus[cellID];
                LogService.Debug(string.Format("isPlay:{0}, isOnWall:{1}", isPlay, isOnWall));
                // True when either replay map marks the cell; live state has no effect on this
                // answer.
                return isPlay || isOnWall;
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
            LogService.Debug("Leave GetReplayStatus");
            return false;
        }
        #endregion

        /// <summary>
        /// GetTmpScene sets this from the temp scene each time it finds one, so it holds the browse
        /// type of the wall whose panes were loaded last. PlayPlanSequence copies it onto the
        /// plan's controller.
        /// </summary>
        public static TVWallBrowseType SelectedBrowseType { get; set; }

        /// <summary>
        /// 电视墙临时场景设置
        /// </summary>
        /// <param name="pScenarioXml"></param>
        public static int SetTVWallTempScenario(string pScenarioXml)
        {
            // Passes the scene XML straight to the OCX and returns its result code unchanged.
            return IVSSdk.OcxInstance.IVS_OCX_SetTVWallTempScenario(pScenarioXml);
        }

        public static string GetTVWallTempScenario(uint pScenarioID)
        {
            // Returns the OCX's scene string for the given id unchanged.
            return IVSSdk.OcxInstance.IVS_OCX_GetTVWallTempScenario(pScenarioID);
        }

        public static int ModifyTvWallLayout(string pTVWall)
        {
            // Passes the layout string to the OCX and returns its code. The cached pane lists in
            // dicCell are not changed here, so the old panes stay in use until that wall's cache
            // entry is dropped.
            return IVSSdk.OcxInstance.IVS_OCX_ModifyTVWallLayout(pTVWall);
        }

        /// <summary>
        /// Refreshes SequenceItems from the server while keeping temp items. Example: items [T1, A,
        /// B] with T1 temp and a server list [A', C] become [T1, A', C].
        /// </summary>
        public static void GetSequeceList()
        {
            List<SequenceEntity> entities = business.GetSequenceList();
            List<SequenceItemViewModel> nonTempItems = SequenceItems.Where(p => !p.Entity.IsTemp).ToList();
            nonTempItems.ForEach(p => SequenceItems.Remove(p));
            // Every non-temp item is rebuilt as a new view model, so references to old items held
            // elsewhere no longer appear in SequenceItems.
            SequenceItems.AddRange(entities.Select(entity => new SequenceItemViewModel(entity)));
        }

        /// <summary>
        /// Drops every wall's cached panes and reloads the wall list, so the next GetCurCellList
        /// for any wall rebuilds.
        /// </summary>
        public static void UpdateList()
        {
            dicCell.Clear();
            TVWallList = TVWallLayOutBusiness.QueryTVWallList(TVWallInfoBusiness.isUseTvu());
        }

        /// <summary>
        /// Drops one wall's cached panes so its next GetCurCellList rebuilds. An id that is not
        /// cached is a no-op.
        /// </summary>
        public static void DeleteTvWallCellList(int tvwallId)
        {
            try
            {
                if (dicCell.ContainsKey(tvwallId))
                {
                    dicCell.Remove(tvwallId);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
        }

        /// <summary>
        /// Returns a wall's panes, from dicCell unless isReload is set. The result depends on the
        /// case: the cached or newly built list; an empty list when the wall is unknown, its layout
        /// has no cells, or an exception escapes; or null when the layout yields no panes. Callers
        /// test only for null, so an empty list passes through as a wall with no panes.
        /// </summary>
        private static List<TvWallPlayerCell> GetCurCellList(int tvwallId, bool isReload = false)
        {
            try
            {
                LogService.Debug("Enter GetCurCellList");

                if (!isReload && dicCell.ContainsKey(tvwallId))
                {
                    List<TvWallPlayerCell> cellList = dicCell[tvwallId];
                    // The temp scene is fetched and applied again on every call, cached or not,
                    // and SelectedBrowseType is refreshed from it.
                    GetTmpScene(tvwallId, cellList);
                    LogService.Debug("Leave GetCurCellList with no update");
                    return cellList;
                }

                // A rebuild replaces only this wall's cached cells, so the panes of other walls keep
                // their sequences, and refetches the wall list.
                dicCell.Remove(tvwallId);
                // The wall list is reloaded on every rebuild, so GetTvWallInfo below sees walls
                // added since the last query.
                TVWallList = TVWallLayOutBusiness.QueryTVWallList(TVWallInfoBusiness.isUseTvu());
                try
                {

                    // A layout failure is only logged; the build continues with whatever window
                    // ids Player reports.
                    Player.SetTVWallWndLayout(tvwallId);

                }
                catch (Exception ex)
                {
                    LogService.Error("GetCurCellList SetTvWallWndLayout Failed : " + ex);
                }

                List<TvWallPlayerCell> playerCellList = new List<TvWallPlayerCell>();
                TVWallInfoEntity tvWallInfo = GetTvWallInfo(tvwallId);
                if (tvWallInfo == null)
                {
                    return playerCellList;
                }


                try
                {
                    // The layout is fetched per build. An IVSException leaves Layout as
                    // QueryTVWallList set it, and the null checks below turn a missing layout into
                    // an empty result that is not cached.
                    tvWallInfo.Layout = TVWallLayOutBusiness.GetTVWallInfoByID((uint)tvWallInfo.ID, TVWallInfoBusiness.isUseTvu());
                }
                catch (IVSException ex)
                {
                    LogService.Error(ex);
                }

                if (tvWallInfo.Layout == null || tvWallInfo.Layout.TVWallCells == null)
                {
                    return playerCellList;
                }

                foreach (TVWallCellEntity cell in tvWallInfo.Layout.TVWallCells)
                {
                    string windowsIndex = string.Empty;

                    try
                    {
                        // If the player throws, the failure is logged and an empty string goes to
                        // GetPaneWndId.
                        windowsIndex = Player.GetPanelWndId(tvWallInfo.ID, cell.WindId);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(ex);
                    }

                    List<int> wndIds = tvwallCommon.GetPaneWndId(windowsIndex);

                    // A layout cell that yields no window ids adds no panes.
                    if (wndIds.Count == 0)
                    {
                        continue;
                    }

                    // One layout cell can span several windows. Each window becomes its own pane
                    // and takes the channel at the same position. Example: window ids [3, 4] with
                    // one channel give pane 3 that channel's Code and IsHWSDK, and give pane 4 an
                    // empty DecodeID and IsHWSDK false.
                    int channelIndex = 0;
                    foreach (int wndId in wndIds)
                    {
                        TvWallLivePlayerCell tvWallLivePlayerCell = new TvWallLivePlayerCell(Player, cell, wndId, tvWallInfo);
                        tvWallLivePlayerCell.WndId = wndId;

                        if (cell.TVWallChannels.Count > channelIndex)
                        {
                            tvWallLivePlayerCell.DecodeID = cell.TVWallChannels[channelIndex].Code;
                            tvWallLivePlayerCell.IsHWSDK = cell.TVWallChannels[channelIndex].IsHWSDK;
                            LogService.DebugFormatted("GetCurCellList set playerCell.IsHWSDK {0}", tvWallLivePlayerCell.IsHWSDK);
                        }
                        else
                        {
                            // Panes beyond the channel count get no decoder, and the pane searches
                            // that require a DecodeID pass over them.
                            tvWallLivePlayerCell.DecodeID = string.Empty;
                            tvWallLivePlayerCell.IsHWSDK = false; // need to set false
                        }

                        channelIndex++;
                        playerCellList.Add(tvWallLivePlayerCell);
                    }
                }

                // Null, rather than an empty list, marks a layout that produced no panes. Callers
                // treat it as failure, and the wall is not cached, so the next call tries again.
                if (playerCellList.Count == 0)
                {
                    LogService.Debug("Leave GetCurCellList with cell count is 0");
                    return null;
                }

                // Sorting by WndId gives the order that the positional fallback in
                // GetSequenceControllerByPanelId indexes into, and the order that
                // GetSequencePanes(int[]) returns.
                List<TvWallPlayerCell> updateList = playerCellList.OrderBy(p => p.WndId).ToList();

                GetTmpScene(tvwallId, updateList);


                // Dictionary.Add throws on a key already present; the Remove above is what lets
                // this succeed on a forced reload.
                dicCell.Add(tvWallInfo.ID, updateList);
                LogService.Debug("Leave GetCurCellList");
                return updateList;
            }
            catch (Exception ex)
            {
                LogService.Debug("Leave GetCurCellList with exception");
                LogService.Error(ex);
            }
            return new List<TvWallPlayerCell>();
        }

        /// <summary>
        /// Returns the first wall in the cached list with this id, or null. It never queries the
        /// server, so callers refresh TVWallList first when they need current data.
        /// </summary>
        private static TVWallInfoEntity GetTvWallInfo(int tvwallId)
        {
            List<TVWallInfoEntity> list = TVWallList.Where(p => p.ID == tvwallId).ToList();
            if (list.Count == 0)
            {
                return null;
            }
            if (list.Count != 0)
            {
                return list[0];
            }
            return null;
        }

        /// <summary>
        /// Applies the wall's temp scene items to the given panes. SelectedBrowseType is set from
        /// the scene before the wall check, so it changes even when the wall is missing from
        /// TVWallList and the items are not applied. A missing scene leaves everything unchanged,
        /// and failures are logged.
        /// </summary>
        public static void GetTmpScene(int tvwallId, List<TvWallPlayerCell> cellList)
        {
            try
            {
                LogService.Debug(string.Format("Enter GetTmpScene {0}", tvwallId));
                TVWallTVSceneEntity tmpScene = tvwallCommon.GetTmpScene(tvwallId);
                if (tmpScene == null)
                {
                    return;
                }
                // This overwrites the value left by any other wall, so the last wall loaded
                // decides the browse type.
                SelectedBrowseType = tmpScene.BrowseType;
                TVWallInfoEntity tvWallInfo = GetTvWallInfo(tvwallId);
                if (tvWallInfo == null)
                {
                    return;
                }
                tvwallCommon.UpdateTVWallCellsForSubProcess(cellList, tmpScene.SceneItemList);


            }
            catch (Exception ex)
            {
                LogService.Error("GetTmpScene " + tvwallId + " failed: " + ex);
            }
            LogService.Debug(string.Format("Leave GetTmpScene {0}", tvwallId));
        }

        /// <summary>
        /// Restores every wall from a fresh server query rather than from TVWallList.
        /// </summary>
        public static void RestoreSequences()
        {
            try
            {
                LogService.Debug("Enter RestoreSequences");
                // RestoreSequence catches its own exceptions, so a failure on one wall does not
                // stop the later walls; only a failing wall query ends the whole restore.
                List<TVWallInfoEntity> list = TVWallLayOutBusiness.QueryTVWallList(TVWallInfoBusiness.isUseTvu());
                foreach (TVWallInfoEntity entity in list)
                {
                    RestoreSequence(entity.ID);
                }
                LogService.Debug("Leave RestoreSequences");
            }
            catch (Exception ex)
            {
                LogService.Error("Leave RestoreSequences");
                LogService.Error(ex);
            }
        }

        public static void RestoreSequence(int tvwallId)
        {
            try
            {
                LogService.Debug(string.Format("Enter RestoreSequence {0}", tvwallId));
                // A cached list is reused, so the temp scene is reapplied to the cached panes
                // before they are read.
                List<TvWallPlayerCell> cellList = GetCurCellList(tvwallId);
                if (cellList == null)
                {
                    return;
                }
                List<TvWallRestoreSequenceEntity> restoreSequenceList = new List<TvWallRestoreSequenceEntity>();
                // First pass: one entry per distinct SequenceGuid among scene-marked panes that
                // have a sequence id, with WndId taken from the first such pane in WndId order.
                // Example: panes 2, 3 and 4 share guid G with sequence S, which gives one entry
                // with WndId 2.
                foreach (TvWallPlayerCell cell in cellList)
                {
                    if (cell.SceneItemType != TVWallSceneItemType.None)
                    {
                        if (restoreSequenceList.Find(p => p.SequenceGuid == cell.SequenceGuid) == null
                            && !string.IsNullOrWhiteSpace(cell.GetSequenceId()))
                        {
                            TvWallRestoreSequenceEntity seqEntity = new TvWallRestoreSequenceEntity();
                            seqEntity.DecodeId = cell.DecodeID;
                            seqEntity.SequenceGuid = cell.SequenceGuid;
                            seqEntity.SequenceId = cell.GetSequenceId();
                            seqEntity.WndId = cell.WndId;
                            seqEntity.TvWallId = tvwallId;
                            seqEntity.BrowseType = cell.SwitchBrowseType;
                            LogService.Debug(string.Format("Get Restore Cell: {0}, {1}, {2}, {3}, {4}", seqEntity.DecodeId, seqEntity.SequenceGuid, seqEntity.SequenceId, seqEntity.WndId, seqEntity.TvWallId));
                            restoreSequenceList.Add(seqEntity);
                        }
                        // Every scene-marked pane is cleared, including duplicates and panes with
                        // no sequence id, so the restart begins from panes that are not tied to an
                        // old sequence.
                        cell.SceneItemType = TVWallSceneItemType.None;
                        cell.SequenceGuid = string.Empty;
                        cell.SetSequenceId(string.Empty);
                    }
                }

                foreach (TvWallRestoreSequenceEntity cell in restoreSequenceList)
                {
                    // Entries without a decoder are skipped.
                    if (!string.IsNullOrWhiteSpace(cell.DecodeId))
                    {
                        string sequenceId = cell.SequenceId;
                        if (string.IsNullOrWhiteSpace(sequenceId))
                        {
                            LogService.Error("sequenceId is invalid.");
                            continue;
                        }

                        // Sequences with Normal browse type are not restarted; only the other
                        // browse types are played again.
                        if (cell.BrowseType == TVWallBrowseType.Normal)
                        {
                            LogService.Debug(string.Format("BrowseType is {0}, {1}", cell.BrowseType, cell.WndId));
                            continue;
                        }
                        // PlaySequenceAtPane performs its own wall check and cell lookup and sends
                        // its own response to the main process for each entry.
                        PlaySequenceAtPane(tvwallId, sequenceId, cell.WndId, cell.BrowseType);
                    }
                }
                restoreSequenceList.Clear();
                LogService.Debug("Leave RestoreSequence");
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                LogService.Error("Leave RestoreSequence");
            }
        }

        /// <summary>
        /// Linear search by WndId; returns the first match or null.
        /// </summary>
        private static TvWallPlayerCell GetPlayerCell(List<TvWallPlayerCell> cellList, int id)
        {
            foreach (TvWallPlayerCell cell in cellList)
            {
                if (cell.WndId == id)
                {
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by CellID; returns the first match or null.
        /// </summary>
        private static TVWallSceneItemEntity GetItemCell(List<TVWallSceneItemEntity> cellList, int id)
        {
            foreach (TVWallSceneItemEntity item in cellList)
            {
                if (item.CellID == id)
                {
                    return item;
                }
            }
            return null;
        }

        #region 更新电视墙窗格状态
        /// <summary>
        /// Copies scene items onto panes with matching ids, probing ids 0 through the pane count
        /// inclusive. Example: with 4 panes, ids 0 to 4 are probed, so a pane or item with id 5 is
        /// not touched. An id lacking either a pane or an item is skipped. Null lists return at
        /// once.
        /// </summary>
        public static void UpdateTVWallCells(List<TvWallPlayerCell> cellList, List<TVWallSceneItemEntity> itemList)
        {
            if (cellList == null || itemList == null)
            {
                return;
            }

            int count = cellList.Count;
            for (int i = 0; i < count + 1; i++)
            {
                TvWallPlayerCell playerCell = GetPlayerCell(cellList, i);
                TVWallSceneItemEntity item = GetItemCell(itemList, i);

                if (playerCell != null && item != null)
                {
                    // Any scene type other than None makes the pane a replay pane whose CameraCode
                    // and sequence id both take ChildPanelName. Otherwise the item is a camera,
                    // routed by IsAlarm to the alarm code or the normal code, and only this branch
                    // copies PaneStatus.
                    playerCell.SceneItemType = item.SceneItemType;
                    if (playerCell.SceneItemType != TVWallSceneItemType.None)
                    {
                        playerCell.WndType = WndType.ReplayPlay;
                        playerCell.CameraCode = item.ChildPanelName;
                        playerCell.SetSequenceId(item.ChildPanelName);
                    }
                    else
                    {
                        playerCell.WndType = item.IsAlarm ? WndType.AlarmPlay : WndType.NormalPlay;
                        if (playerCell.WndType == WndType.AlarmPlay)
                        {
                            playerCell.SetAlarmCameraCode(item.ChildPanelName);
                        }
                        else
                        {
                            playerCell.CameraCode = item.ChildPanelName;
                        }
                        playerCell.PaneStatus = item.PaneStatus;
                    }
                }
            }
        }
        #endregion

        #region 轮询功能服务端接口
        /// <summary>
        /// 从当前窗格开始依次获取可用于轮询的窗格
        /// </summary>
        /// <param name="activeCell"></param>
        /// <param name="paneCount"></param>
        /// <param name="freePane"></param>
        /// <returns></returns>
        public static List<TvWallLivePlayerCell> GetSequencePanes(TvWallLivePlayerCell activeCell, int paneCount, bool freePane)
        {
            // Walks the loaded panes in a circle starting after activeCell. It returns activeCell
            // first, unchecked, and then up to paneCount - 1 other panes. Returns an empty list
            // when no pane list has been loaded yet.
            if (curCellList == null)
            {
                return new List<TvWallLivePlayerCell>();
            }
            List<TvWallLivePlayerCell> panes = new List<TvWallLivePlayerCell>();
            panes.Add(activeCell);
            // The wrap uses the list count, so pane ids are taken to run from 1 to Count. Example:
            // with 6 panes, active pane 5 and paneCount 3, the walk visits 6 then 1 and, if both
            // qualify, returns [5, 6, 1].
            int startWndId = activeCell.WndId;
            int wndId = activeCell.WndId + 1;
            if (wndId > curCellList.Count)
            {
                wndId = 1;
            }

            // The loop ends when enough panes are found or the walk comes back to the start, so a
            // paneCount of 1 or less returns only activeCell.
            while (panes.Count < paneCount && wndId != startWndId)
            {
                TvWallPlayerCell cell = curCellList.FirstOrDefault(p => p.WndId == wndId);
                // Alarm windows are eligible only when CanPlayAlarmPane is set.
                if (cell != null && (!cell.IsAlarmWnd || CommonAlarmPara.LocalAlarmConfig.CanPlayAlarmPane))
                {
                    // A pane is taken when it has a decoder and TVWallRunningList shows neither
                    // playback nor an alarm on it.
                    if (!freePane && !string.IsNullOrWhiteSpace(cell.DecodeID)
                        && !QueryWndIsInPlayingBack(cell.OwnTvWall.ID, cell.WndId)
                        && !QueryWndIsAlarm(cell.OwnTvWall.ID, cell.WndId))
                    {
                        panes.Add(cell as TvWallLivePlayerCell);
                        LogService.Debug(string.Format("GetSequencePanes: {0}", cell.WndId));
                        // A taken pane loses its scene type and has its old controller stopped
                        // with false, so the new sequence can own it. A failed stop is logged and
                        // the pane stays in the result.
                        cell.SceneItemType = TVWallSceneItemType.None;
                        TvWallLivePlayerCell liveCell = cell as TvWallLivePlayerCell;
                        if (liveCell.SequenceController != null)
                        {
                            try
                            {
                                liveCell.SequenceController.Stop(false);
                            }
                            catch (Exception ex)
                            {
                                LogService.Error(ex);
                            }
                        }
                    }
                }

                // The id advances whether or not the pane was taken, wrapping from Count back to
                // 1.
                wndId++;
                if (wndId > curCellList.Count)
                {
                    wndId = 1;
                }
            }
            return panes;
        }

        /// <summary>
        /// 电视墙变更时清除缓存并终止其上的轮询
        /// </summary>
        /// <param name="tvwallId"></param>
        public static void TvWallChanged(int tvwallId)
        {
            try
            {
                LogService.Debug(string.Format("Enter TvWallChanged: {0}", tvwallId));
                // Drops the wall's cached panes so the next lookup rebuilds them from the changed
                // layout.
                if (dicCell.ContainsKey(tvwallId))
                {
                    dicCell.Remove(tvwallId);
                }
                List<TvWallSequencePlayController> runningControllers =
                    SequencePlayControllers
                        .Where(p => p.TvWallID == tvwallId && p.IsRunning).ToList();
                foreach (TvWallSequencePlayController item in runningControllers)
                {
                    // Passes true and false, the same flags that StopAllSequenceByTvWall passes
                    // when its isSaveTmpScene is false.
                    item.Stop(true, false);
                }
            }
            catch (Exception ex)
            {
                LogService.Debug("Leave TvWallChanged failed with exception");
                LogService.Error(ex);
            }
            LogService.Debug("Leave TvWallChanged");
        }

        public static TvWallSequencePlayController GetSequenceController(SequenceEntity sequence, TvWallLivePlayerCell cell, int[] selectedPanes)
        {
            // Reuses the controller that already contains this pane on this wall, stopping it
            // first if it is running; otherwise a new controller is built. The search does not
            // filter on IsRunning, so a stopped controller is reused as well.
            TvWallSequencePlayController controller = SequencePlayControllers.Find(p => p.TvWallID == cell.OwnTvWall.ID && p.ContainCell(cell.WndId));
            if (controller == null)
            {
                controller = new TvWallSequencePlayController(sequence);
            }
            else if (controller.IsRunning)
            {
                LogService.Debug("GetSequenceController: this controller will start new work, stop previous work now");
                controller.Stop(false);
            }
            // The sequence is replaced even on a reused controller, so a pane taken over by a
            // different sequence plays the new one.
            controller.Sequence = sequence;
            List<TvWallLivePlayerCell> panes;
            // Without selectedPanes, the panes come from the circular walk sized by the sequence's
            // PaneCount. With them, the panes are exactly the listed set.
            if (selectedPanes == null)
            {
                panes = GetSequencePanes(cell, sequence.PaneCount, false);
            }
            else
            {
                panes = GetSequencePanes(selectedPanes);
            }

            controller.UpdateSequceCells(panes);
            return controller;
        }

        /// <summary>
        /// Returns the loaded live panes whose WndId is listed, in the list's WndId order rather
        /// than the array's, and stops their current controllers. Example: {4, 2} gives panes [2,
        /// 4]. Ids that are not on the wall are dropped.
        /// </summary>
        private static List<TvWallLivePlayerCell> GetSequencePanes(int[] selectedPanes)
        {
            if (curCellList == null)
            {
                return new List<TvWallLivePlayerCell>();
            }
            // OfType keeps only live-player panes; any other pane type with a listed id is left
            // out.
            List<TvWallLivePlayerCell> result = curCellList.Where(p => selectedPanes.Contains(p.WndId)).OfType<TvWallLivePlayerCell>().ToList();

            // These stops are not wrapped in a try, so an exception from one reaches the caller
            // and the remaining panes keep their controllers.
            foreach (var pane in result)
            {
                if (pane.SequenceController != null)
                {
                    pane.SequenceController.Stop(false);
                }
            }

            return result;
        }

        /// <summary>
        /// Unwraps the view model and forwards; a null selectedItem throws here.
        /// </summary>
        public static TvWallSequencePlayController GetTvWallSequenceController(SequenceItemViewModel selectedItem, TvWallLivePlayerCell pane, int[] selectedPanes)
        {
            return GetSequenceController(selectedItem.Entity, pane, selectedPanes);
        }
        /// <summary>
        /// Starts a plan's sequence on the first usable pane of the plan's wall. Setup runs under
        /// sequenceControllerLock; running the controller and sending the success response happen
        /// after the lock is released.
        /// </summary>
        public static void PlayPlanSequence(CameraSwitchPlanEntity planEntity)
        {
            TvWallLivePlayerCell tvwallPlayerCell = null;
            try
            {
                lock (sequenceControllerLock)
                {
                    GetSequeceList();
                    // When no sequence matches CameraSwitchID, sequenceItem is null.
                    // GetTvWallSequenceController then throws on it, and the outer catch logs the
                    // exception without sending a response.
                    SequenceItemViewModel sequenceItem = SequenceItems.FirstOrDefault(p => p.Entity.SequenceID == planEntity.CameraSwitchID);
                    // The plan stores the wall id as a string; a blank or non-numeric value ends
                    // the call without a response.
                    if (string.IsNullOrWhiteSpace(planEntity.TVWallID))
                    {
                        return;
                    }
                    int tvwallId = 0;
                    if (!int.TryParse(planEntity.TVWallID, out tvwallId))
                    {
                        return;
                    }
                    // For an unknown wall, the list is refetched once. If the wall is still
                    // missing, the plan's binding to that wall is deleted and the plan list
                    // updated, and the call returns without a response.
                    if (TVWallList.FirstOrDefault(p => p.ID == tvwallId) == null)
                    {
                        TVWallList = TVWallLayOutBusiness.QueryTVWallList(TVWallInfoBusiness.isUseTvu());
                        if (TVWallList.FirstOrDefault(p => p.ID == tvwallId) == null)
                        {
                            LogService.Error(string.Format("PlayPlanSequence failed: Not exist tvwall {0}", tvwallId));
                            // The cleanup runs on a pool task, so sequenceControllerLock is not
                            // held while the deletion and plan list update run.
                            Task.Factory.StartNew(() =>
                            {
                                business.DelCameraSwitchPlanTvWall(tvwallId, planEntity.CameraSwitchID);
                                SequencePlanCommandWrapper.UpdatePlanList();
                            });
                            return;
                        }
                    }

                    // This also sets the shared field that GetSequencePanes reads for the circular
                    // walk.
                    curCellList = GetCurCellList(tvwallId);

                    if (curCellList == null)
                    {
                        return;
                    }

                    TvWallPlayerCell cell;
                    // The first pane in WndId order that has a decoder is used, skipping alarm
                    // windows unless CanPlayAlarmPane is set.
                    if (!CommonAlarmPara.LocalAlarmConfig.CanPlayAlarmPane)
                    {
                        cell = curCellList.FirstOrDefault(p => !p.IsAlarmWnd && !string.IsNullOrWhiteSpace(p.DecodeID));
                    }
                    else
                    {
                        cell = curCellList.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.DecodeID));
                    }
                    if (cell == null)
                    {
                        LogService.Error("PlayPlanSequence No cells for sequence");
                        return;
                    }
                    tvwallPlayerCell = cell as TvWallLivePlayerCell;
                    TvWallSequencePlayController controller = GetTvWallSequenceController(sequenceItem, tvwallPlayerCell, null);
                    if (controller == null)
                    {
                        LogService.Error("Get SequenceController failed");
                        return;
                    }
                    // The pane's current controller is stopped with false before the prepared one
                    // is assigned.
                    if (tvwallPlayerCell.SequenceController != null)
                    {
                        tvwallPlayerCell.SequenceController.Stop(false);
                    }
                    tvwallPlayerCell.SequenceController = controller;
                    tvwallPlayerCell.SequenceController.TvWallID = tvwallId;
                    // The browse type comes from the last temp scene read, not from the plan.
                    tvwallPlayerCell.SequenceController.BrowseType = SelectedBrowseType;
                }
                // Passing the plan lets PlaySequence switch to DecoderControl when there is no
                // link to the main process.
                PlaySequence(tvwallPlayerCell.SequenceController, planEntity);
                if (tvwallPlayerCell.SequenceController != null)
                {
                    tvwallPlayerCell.SequenceController.IsPlanController = true;
                }

                // Code 0 is sent after Run; the early returns above send nothing.
                SendSequenceRsp(tvwallPlayerCell.SequenceController.TvWallID, planEntity.CameraSwitchID, 0);
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
        }
        /// <summary>
        /// Returns 0 on success and 1 on failure and reports the same code to the main process.
        /// Each null returned by GetSequenceControllerByPanelId has already sent code 1, so that
        /// branch only returns.
        /// </summary>
        public static int PlaySequenceAtPane(int pTVWallId, string pSequenceId, int pPaneId, TVWallBrowseType browseType)
        {
            try
            {
                if (TVWallList.FirstOrDefault(p => p.ID == pTVWallId) == null)
                {
                    TVWallList = TVWallLayOutBusiness.QueryTVWallList(TVWallInfoBusiness.isUseTvu());
                    if (TVWallList.FirstOrDefault(p => p.ID == pTVWallId) == null)
                    {
                        LogService.Error(string.Format("PlaySequenceAtPane failed: Not exist tvwall {0}", pTVWallId));
                        SendSequenceRsp(pTVWallId, pSequenceId, 1);
                        return 1;
                    }
                }

                // Passing null for selectedPanes makes the controller pick its panes with the
                // circular walk from this pane.
                TvWallLivePlayerCell tvwallPlayerCell = GetSequenceControllerByPanelId(pTVWallId, pSequenceId, pPaneId, null);
                if (tvwallPlayerCell == null)
                {
                    return 1;
                }

                tvwallPlayerCell.SequenceController.TvWallID = pTVWallId;
                tvwallPlayerCell.SequenceController.BrowseType = browseType;
                // Here the success response goes out before Run; PlaySequenceAtPanes sends it
                // after Run.
                SendSequenceRsp(pTVWallId, pSequenceId, 0);
                PlaySequence(tvwallPlayerCell.SequenceController, null);
                if (tvwallPlayerCell.SequenceController != null)
                {
                    // A manual start clears IsPlanController, and the null plan passed to
                    // PlaySequence has already cleared SwitchPlan.
                    tvwallPlayerCell.SequenceController.IsPlanController = false;
                }
                return 0;
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                return 1;
            }
        }

        /// <summary>
        /// The first selected pane is the anchor used to find the cell and controller, and the full
        /// array then sets the pane set. An empty array throws on selectedPanes[0]; the catch
        /// returns 1 and no response is sent.
        /// </summary>
        internal static int PlaySequenceAtPanes(int pTVWallId, string pSequenceId, int[] selectedPanes, TVWallBrowseType browseType)
        {
            try
            {
                if (TVWallList.FirstOrDefault(p => p.ID == pTVWallId) == null)
                {
                    TVWallList = TVWallLayOutBusiness.QueryTVWallList(TVWallInfoBusiness.isUseTvu());
                    if (TVWallList.FirstOrDefault(p => p.ID == pTVWallId) == null)
                    {
                        LogService.Error(string.Format("PlaySequenceAtPane failed: Not exist tvwall {0}", pTVWallId));
                        SendSequenceRsp(pTVWallId, pSequenceId, 1);
                        return 1;
                    }
                }

                TvWallLivePlayerCell tvwallPlayerCell = GetSequenceControllerByPanelId(pTVWallId, pSequenceId, selectedPanes[0], selectedPanes);
                if (tvwallPlayerCell == null)
                {
                    return 1;
                }

                tvwallPlayerCell.SequenceController.TvWallID = pTVWallId;
                tvwallPlayerCell.SequenceController.BrowseType = browseType;
                // If Run throws, the catch returns 1 without sending any response.
                PlaySequence(tvwallPlayerCell.SequenceController, null);
                if (tvwallPlayerCell.SequenceController != null)
                {
                    tvwallPlayerCell.SequenceController.IsPlanController = false;
                }
                SendSequenceRsp(pTVWallId, pSequenceId, 0);
                return 0;
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                return 1;
            }
        }

        /// <summary>
        /// Under sequenceControllerLock, finds the sequence and the target pane, stops the pane's
        /// current controller and attaches a prepared one. Each failure sends code 1 itself and
        /// returns null.
        /// </summary>
        private static TvWallLivePlayerCell GetSequenceControllerByPanelId(int pTVWallId, string pSequenceId, int pPaneId, int[] selectedPanes)
        {
            lock (sequenceControllerLock)
            {
                var tvwallPlayerCell = default(TvWallLivePlayerCell);
                // The sequence list is refreshed on every call, so a sequence created on the
                // server just before the call can be found.
                GetSequeceList();
                SequenceItemViewModel sequenceItem = SequenceItems.FirstOrDefault(p => p.Entity.SequenceID == pSequenceId);
                if (sequenceItem == null)
                {
                    LogService.Error("PlaySequenceAtPane sequenceItem null");
                    SendSequenceRsp(pTVWallId, pSequenceId, 1);
                    return null;
                }
                curCellList = GetCurCellList(pTVWallId);

                if (curCellList == null)
                {
                    LogService.Error("PlaySequenceAtPane curCellList null");
                    SendSequenceRsp(pTVWallId, pSequenceId, 1);
                    return null;
                }

                // First try: a pane with this WndId that has a decoder and is not an alarm window,
                // unless alarm panes may play.
                TvWallPlayerCell cell = curCellList.FirstOrDefault(p =>
                {
                    if (!p.IsAlarmWnd || ServiceBase.AlarmLocalConfig.CanPlayAlarmPane)
                    {
                        if (!string.IsNullOrWhiteSpace(p.DecodeID))
                        {
                            return p.WndId == pPaneId;
                        }
                    }
                    return false;
                }
                );

                if (cell == null)
                {
                    LogService.Error("PlaySequenceAtPane No Cell for sequence");
                    try
                    {
                        // Second try, after a forced rebuild of this wall's panes, using the same
                        // test. The count of panes without a decoder is logged afterwards.
                        curCellList = GetCurCellList(pTVWallId, true);
                        if (curCellList == null)
                        {
                            LogService.Error("PlaySequenceAtPane curCellList null");
                            SendSequenceRsp(pTVWallId, pSequenceId, 1);
                            return null;
                        }
                        cell = curCellList.FirstOrDefault(p =>
                            {
                                if (!p.IsAlarmWnd || ServiceBase.AlarmLocalConfig.CanPlayAlarmPane)
                                {
                                    if (!string.IsNullOrWhiteSpace(p.DecodeID))
                                    {
                                        return p.WndId == pPaneId;
                                    }
                                }
                                return false;
                            }
                        );
                        // Logged after the lookup, so it shows how many rebuilt panes have no
                        // DecodeID.
                        int noDecoderCount = curCellList.Count(p => string.IsNullOrWhiteSpace(p.DecodeID));
                        LogService.Error("DecodeID null count = " + noDecoderCount);
                        // Falls back to positional indexing (pane N is element N-1 of the list
                        // sorted by WndId) when the id match fails after a forced reload.
                        if (curCellList.Count >= pPaneId && pPaneId > 0)
                        {
                            LogService.Error(string.Format("the number {0} cell DecodeID = {1}", pPaneId, curCellList[pPaneId - 1].DecodeID));
                        }
                        // The positional pick checks only the alarm rule, not DecodeID, and
                        // replaces any id match found just above. Example: pPaneId 3 with 5 panes
                        // picks curCellList[2].
                        if (curCellList.Count >= pPaneId && pPaneId > 0)
                        {
                            if (!curCellList[pPaneId - 1].IsAlarmWnd || ServiceBase.AlarmLocalConfig.CanPlayAlarmPane)
                            {
                                cell = curCellList[pPaneId - 1];
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(ex);
                    }
                }

                // Both tries failed, or the rebuild threw; code 1 is sent here.
                if (cell == null)
                {
                    LogService.Error("PlaySequenceAtPane No Cell for sequence");
                    SendSequenceRsp(pTVWallId, pSequenceId, 1);
                    return null;
                }
                // The pane's old controller is stopped with false before GetSequenceController
                // picks or builds the new one.
                tvwallPlayerCell = cell as TvWallLivePlayerCell;
                if (tvwallPlayerCell.SequenceController != null)
                {
                    tvwallPlayerCell.SequenceController.Stop(false);
                }
                // The new controller is attached to the anchor pane only; the other panes in its
                // set keep whatever SequenceController reference they had.
                tvwallPlayerCell.SequenceController = GetTvWallSequenceController(sequenceItem, tvwallPlayerCell, selectedPanes);
                if (tvwallPlayerCell.SequenceController == null)
                {
                    SendSequenceRsp(pTVWallId, pSequenceId, 1);
                    LogService.Error("get GetTvWallSequenceController failed");
                    return null;
                }

                return tvwallPlayerCell;
            }
        }

        /// <summary>
        /// Registers the controller once in SequencePlayControllers, under a lock on that list, so
        /// the status and stop queries in this class can find it. It then sets the plan and runs
        /// the controller. A null plan replaces any earlier plan.
        /// </summary>
        public static void PlaySequence(TvWallSequencePlayController controller, CameraSwitchPlanEntity plan)
        {
            if (controller == null)
                return;
            // The membership test reads the backing field, while the add goes through the property
            // under the lock.
            if (!sequencePlayControllers.Contains(controller))
            {
                lock (SequencePlayControllers)
                {
                    SequencePlayControllers.Add(controller);
                }
            }
            // With a plan and no link to the main process, the controller is switched to
            // DecoderControl regardless of the browse type the caller set.
            if (plan != null && !BackGroundWorker.CanSendDataToMainProcess)
            {
                controller.BrowseType = TVWallBrowseType.DecoderControl;
            }
            // Set before Run, so the run sees the plan, or its absence, for this start.
            controller.SwitchPlan = plan;

            controller.Run();
        }

        /// <summary>
        /// Same steps as the overload above, but Run receives the window ids.
        /// </summary>
        public static void PlaySequence(TvWallSequencePlayController controller, CameraSwitchPlanEntity plan, int[] wnds)
        {
            if (controller == null)
                return;
            if (!sequencePlayControllers.Contains(controller))
            {
                lock (SequencePlayControllers)
                {
                    SequencePlayControllers.Add(controller);
                }
            }
            if (plan != null && !BackGroundWorker.CanSendDataToMainProcess)
            {
                controller.BrowseType = TVWallBrowseType.DecoderControl;
            }
            controller.SwitchPlan = plan;

            controller.Run(wnds);
        }

        /// <summary>
        /// Validates the wall the same way PlaySequenceAtPane does, then asks the source pane to
        /// switch with the destination pane. An unknown wall or pane ends the call silently.
        /// </summary>
        public static void SwitchCell(int tvwallId, int srcPanelId, int dstPanelId)
        {
            if (TVWallList.FirstOrDefault(p => p.ID == tvwallId) == null)
            {
                TVWallList = TVWallLayOutBusiness.QueryTVWallList(TVWallInfoBusiness.isUseTvu());
                if (TVWallList.FirstOrDefault(p => p.ID == tvwallId) == null)
                {
                    LogService.Error(string.Format("SwitchCell failed: Not exist tvwall {0}", tvwallId));
                    return;
                }
            }

            // This local hides the static curCellList, so the static field keeps the pane list
            // from the last sequence start.
            List<TvWallPlayerCell> curCellList = GetCurCellList(tvwallId);
            if (curCellList == null)
            {
                return;
            }
            TvWallPlayerCell srcCell = curCellList.FirstOrDefault(p => p.WndId == srcPanelId);
            TvWallPlayerCell dstCell = curCellList.FirstOrDefault(p => p.WndId == dstPanelId);

            if (srcCell == null || dstCell == null)
            {
                return;
            }

            // Both panes come from the same cached list, so the switch acts on the objects that
            // the controllers and later lookups see.
            srcCell.SwitchCell(dstCell);
        }

        /// <summary>
        /// Builds the message for the main process with one cell entry that carries cellId.
        /// SendSequenceRsp passes 0 as the cell.
        /// </summary>
        private static TvWallSequenceEntity GetTvWallSequenceEntity(int tvwallId, int cellId, string sequenceId)
        {
            TvWallSequenceEntity entity = new TvWallSequenceEntity();
            entity.SequenceCellList = new List<SequenceCellEntity>();
            entity.TVWallID = tvwallId;

            SequenceCellEntity cellEntity = new SequenceCellEntity();
            cellEntity.CellID = cellId;
            entity.SequenceCellList.Add(cellEntity);
            entity.SequenceId = sequenceId;
            return entity;
        }

        /// <summary>
        /// 让MainProcess终止轮询
        /// </summary>
        /// <param name="tvwallId"></param>
        /// <param name="cellId"></param>
        /// <param name="sequenceId"></param>
        public static void StopSequenceByServer(int tvwallId, int cellId, string sequenceId)
        {
            // Sends only when a link to the main process exists; otherwise the request is dropped
            // after a debug log.
            if (BackGroundWorker.CanSendDataToMainProcess)
            {
                LogService.Debug("Enter TvWallController RunningSequenceByServer");
                TvWallSequenceEntity entity = GetTvWallSequenceEntity(tvwallId, cellId, sequenceId);
                entity.IsCloseVideo = true;
                entity.ActionType = TvWallActionType.CloseSequencePlan;
                BackGroundWorker.SendTvWallSeqenceEventData(entity);
                LogService.Debug("TvWall Leave TvWallController RunningSequenceByServer true");
            }
            else
            {
                LogService.Debug("TvWall Leave TvWallController RunningSequenceByServer false");
            }
        }

        /// <summary>
        /// 向MainProcess发送轮询响应
        /// </summary>
        /// <param name="tvwallId"></param>
        /// <param name="sequenceId"></param>
        /// <param name="retCode"></param>
        public static void SendSequenceRsp(int tvwallId, string sequenceId, int retCode)
        {
            // Callers in this class pass 0 for success and 1 for failure. Nothing is sent when the
            // main process cannot be reached.
            if (BackGroundWorker.CanSendDataToMainProcess)
            {
                LogService.Debug(string.Format("Enter TvWallController SendSequenceRsp: {0}", retCode));
                TvWallSequenceEntity entity = GetTvWallSequenceEntity(tvwallId, 0, sequenceId);
                entity.IsCloseVideo = true;
                entity.ActionType = TvWallActionType.BaseRsp;
                entity.RetCode = retCode;
                BackGroundWorker.SendTvWallSeqenceEventData(entity);
                LogService.Debug("TvWall Leave TvWallController SendSequenceRsp true");
            }
            else
            {
                LogService.Debug("TvWall Leave TvWallController SendSequenceRsp false");
            }
        }
        #endregion

        /// <summary>
        /// Stops every running sequence and closes its video (at shutdown); the temp scene keeps
        /// them, so RestoreSequences can start them again.
        /// </summary>
        public static void StopAll()
        {
            LogService.Debug("Enter StopAll");
            List<TvWallSequencePlayController> runningControllers;
            // The running controllers are copied under the lock, so the Stop calls below run
            // without holding it.
            lock (SequencePlayControllers)
            {
                runningControllers = SequencePlayControllers.Where(p => p.IsRunning).ToList();
            }
            // Each stop has its own try, so a failing controller is logged and the remaining
            // controllers are still stopped.
            foreach (TvWallSequencePlayController item in runningControllers)
            {
                try
                {
                    item.Stop(true);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex);
                }
            }
            LogService.Debug("Leave StopAll");
        }

        #region ocx处理函数

        /// <summary>
        /// OCX 下步同步终止回放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="runningEntity"></param>
        private static void OcxStaticEvent_SyncStopTVWallEvent(object sender, TVWallRunningEntity runningEntity)
        {
            // Removes this OCX's non-alarm entries on the wall that have the same IsSync value,
            // across all panes. The OCX id is the sender's hash code as a string.
            TVWallRunningList.RemoveAll(k => k.OcxID == sender.GetHashCode().ToString() && k.TVWallID == runningEntity.TVWallID && k.IsSync == runningEntity.IsSync && !k.IsAlarm);
        }

        /// <summary>
        /// OCX 下步同步回放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="runningEntity"></param>
        private static void OcxStaticEvent_SyncPlayTVWallEvent(object sender, TVWallRunningEntity runningEntity)
        {
            // A sync play is recorded like a normal play, replacing by pane.
            OcxStaticEvent_PlayTVWallEvent(sender, runningEntity);
        }

        /// <summary>
        /// OCX 删除报警
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="runningEntity"></param>
        private static void OcxStaticEvent_TVWallAlarmRemoveEvent(object sender, TVWallRunningEntity runningEntity)
        {
            // Removes only alarm entries for this OCX, wall and pane; non-alarm entries on the
            // same pane remain.
            TVWallRunningList.RemoveAll(k => k.OcxID == sender.GetHashCode().ToString() && k.TVWallID == runningEntity.TVWallID && k.PaneID == runningEntity.PaneID && k.IsAlarm);
        }

        /// <summary>
        /// OCX 设置报警
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="runningEntity"></param>
        private static void OcxStaticEvent_TVWallAlarmSetEvent(object sender, TVWallRunningEntity runningEntity)
        {
            // Removing then adding keeps one alarm entry per OCX, wall and pane, provided the
            // entity's OcxID holds the sender's hash string.
            OcxStaticEvent_TVWallAlarmRemoveEvent(sender, runningEntity);
            TVWallRunningList.Add(runningEntity);
        }

        /// <summary>
        /// OCX 终止回放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="runningEntity"></param>
        private static void OcxStaticEvent_StopTVWallEvent(object sender, TVWallRunningEntity runningEntity)
        {
            // Removes this OCX's non-alarm entries on the pane; alarm entries survive a stop.
            TVWallRunningList.RemoveAll(
                k => k.OcxID == sender.GetHashCode().ToString() && k.TVWallID == runningEntity.TVWallID && k.PaneID == runningEntity.PaneID && !k.IsAlarm);
        }

        /// <summary>
        /// OCX 回放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="runningEntity"></param>
        private static void OcxStaticEvent_PlayTVWallEvent(object sender, TVWallRunningEntity runningEntity)
        {
            // Replacing rather than simply adding keeps repeated plays on a pane from the same OCX
            // from piling up entries.
            OcxStaticEvent_StopTVWallEvent(sender, runningEntity);
            TVWallRunningList.Add(runningEntity);
        }

        /// <summary>
        /// OCX 上墙清除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ocxId"></param>
        private static void OcxStaticEvent_TVWallClearEvent(object sender, string ocxId)
        {
            // Matches the given id string directly rather than the sender's hash, and removes
            // alarm and non-alarm entries alike.
            TVWallRunningList.RemoveAll(k => k.OcxID == ocxId);
        }

        #endregion

        /// <summary>
        /// 电视墙回放是否存在
        /// </summary>
        /// <param name="pTVWallId"></param>
        /// <param name="pPaneId"></param>
        /// <returns></returns>
        public static bool QueryWndIsInPlayingBack(int pTVWallId, int pPaneId)
        {
            // True for any entry on this wall and pane that is not real-time, from any OCX, alarm
            // or not. GetSequencePanes uses it to skip panes in playback.
            return TVWallRunningList.Exists(k => k.TVWallID == pTVWallId && k.PaneID == pPaneId && !k.IsReal);
        }

        /// <summary>
        /// 是否报警的上墙回放
        /// </summary>
        /// <param name="pTVWallId"></param>
        /// <param name="pPaneId"></param>
        /// <returns></returns>
        public static bool QueryWndIsAlarm(int pTVWallId, int pPaneId)
        {
            // True when any OCX has an alarm entry on the pane.
            return TVWallRunningList.Exists(k => k.TVWallID == pTVWallId && k.PaneID == pPaneId && k.IsAlarm);
        }

        /// <summary>
        /// 是否报警的上墙回放(ocx专用)
        /// </summary>
        /// <param name="pTVWallId"></param>
        /// <param name="pPaneId"></param>
        /// <returns></returns>
        public static bool QueryWndIsAlarm(string pOcxId, int pTVWallId, int pPaneId)
        {
            // Matches on wall and pane only, with the same test as the two-argument overload.
            return TVWallRunningList.Exists(k => k.TVWallID == pTVWallId && k.PaneID == pPaneId && k.IsAlarm);
        }

        /// <summary>
        /// 查询窗口是否被占用
        /// </summary>
        /// <param name="pOcxId"></param>
        /// <param name="pTVWallId"></param>
        /// <param name="pPaneId"></param>
        /// <returns></returns>
        public static bool QueryWndIsUsing(string pOcxId, int pTVWallId, int pPaneId)
        {
            // True when another OCX holds a non-alarm entry on the pane; this OCX's own entries
            // and any alarm entries do not count.
            return TVWallRunningList.Exists(k => k.OcxID != pOcxId && k.TVWallID == pTVWallId && k.PaneID == pPaneId && !k.IsAlarm);
        }
    }
}
