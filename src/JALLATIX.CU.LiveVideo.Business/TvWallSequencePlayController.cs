using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Xml.Linq;
using JALLATIX.CU.CommonBusiness;
using JALLATIX.CU.CommonBusiness.MediaPlayer;
using JALLATIX.CU.Entity;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.Entity.Enums;
using JALLATIX.CU.OCX;
using JALLATIX.CU.RemoteService;
using JALLATIX.EIVS.CoreService;

namespace JALLATIX.CU.LiveVideo.Business
{
    /// <summary>
    /// Runs a camera sequence on TV-wall panes: the sequence's cameras in order, one group at a
    /// time (the next cameras, one per pane, in pane order), each group shown for its dwell time.
    /// A running sequence is in the wall's temp scene, which RestoreSequences reads back after a
    /// restart.
    /// </summary>
    public class TvWallSequencePlayController
    {
        private static readonly TVWallCommonBusiness tvwallCommon = new TVWallCommonBusiness();

        /// <summary>
        /// Guards the run state against the dwell timer's thread, the service calls and the
        /// start results that arrive from the player.
        /// </summary>
        private readonly object stateLock = new object();

        private readonly Timer dwellTimer = new Timer { AutoReset = true };

        /// <summary>
        /// The start results of the current group's panes (window id, playing).
        /// </summary>
        private readonly Dictionary<int, bool> groupResults = new Dictionary<int, bool>();

        private string sequenceGuid = string.Empty;

        /// <summary>The index of the current group's first camera in the camera list.</summary>
        private int groupStart;

        /// <summary>False while the sequence's video is taken off the wall (StopSequenceWall).</summary>
        private bool isOnWall;

        public TvWallSequencePlayController(SequenceEntity sequence)
        {
            Sequence = sequence;
            SequenceCells = new List<TvWallLivePlayerCell>();
            dwellTimer.Elapsed += DwellTimer_Elapsed;
        }

        public SequenceEntity Sequence { get; set; }

        public int TvWallID { get; set; }

        public TVWallBrowseType BrowseType { get; set; }

        /// <summary>
        /// Whether a sequence plan started the sequence. The plan scanner clears it before it stops
        /// the sequence; a stop while it is still set is a stop by hand, which pauses the plan.
        /// </summary>
        public bool IsPlanController { get; set; }

        /// <summary>The plan that started the sequence; null for a sequence started by hand.</summary>
        public CameraSwitchPlanEntity SwitchPlan { get; set; }

        public bool IsRunning { get; private set; }

        /// <summary>Whether the dwell timer rotates the groups.</summary>
        public bool IsRunTimerRunning
        {
            get { return dwellTimer.Enabled; }
        }

        /// <summary>Whether the decoder rotates the cameras itself (a patrol on the first pane).</summary>
        public bool IsControlByDEC
        {
            get { return BrowseType == TVWallBrowseType.DecoderControl; }
        }

        /// <summary>The sequence's panes, in the order the groups' cameras go to them.</summary>
        public List<TvWallLivePlayerCell> SequenceCells { get; private set; }

        private List<SequenceCameraEntity> Cameras
        {
            get { return Sequence == null || Sequence.CameraList == null ? new List<SequenceCameraEntity>() : Sequence.CameraList; }
        }

        /// <summary>
        /// Makes the panes the sequence's own for a new run (releasing those it had): each pane gets
        /// this controller, the sequence id and the run's guid.
        /// </summary>
        public void UpdateSequceCells(List<TvWallLivePlayerCell> panes)
        {
            lock (stateLock)
            {
                ReleaseCells();
                SequenceCells = (panes ?? new List<TvWallLivePlayerCell>()).Where(p => p != null).Distinct().ToList();
                sequenceGuid = Guid.NewGuid().ToString();
                ClaimCells();
            }
        }

        public void Run()
        {
            Run(null);
        }

        /// <summary>
        /// Starts the sequence on its panes (only those whose window is listed in wnds, when given):
        /// plays the first group, puts the panes into the wall's temp scene and starts the dwell
        /// timer, or hands the whole camera list to the decoder when it rotates them itself.
        /// </summary>
        public void Run(int[] wnds)
        {
            LogService.Debug(string.Format("Enter TvWallSequencePlayController Run {0} on TvWall {1}", Sequence == null ? null : Sequence.SequenceID, TvWallID));
            lock (stateLock)
            {
                dwellTimer.Stop();
                if (wnds != null)
                {
                    ReleaseCells();
                    SequenceCells = SequenceCells.Where(p => wnds.Contains(p.WndId)).ToList();
                }
                if (Cameras.Count == 0 || SequenceCells.Count == 0)
                {
                    LogService.Error(string.Format("TvWallSequencePlayController Run: sequence {0} has no cameras or no panes", Sequence == null ? null : Sequence.SequenceID));
                    return;
                }
                ClaimCells();
                groupStart = 0;
                IsRunning = true;
                isOnWall = true;
                SaveTempScene(true);
                PlayCurrent();
                StartDwellTimer();
            }
            LogService.Debug("Leave TvWallSequencePlayController Run");
        }

        /// <summary>Shows the next group (after the last, the first).</summary>
        public void RunNext()
        {
            lock (stateLock)
            {
                MoveGroup(1);
            }
        }

        /// <summary>Shows the previous group (before the first, the last).</summary>
        public void RunPre()
        {
            lock (stateLock)
            {
                MoveGroup(-1);
            }
        }

        /// <summary>Keeps the current group on the wall until Resume.</summary>
        public void Pause()
        {
            lock (stateLock)
            {
                dwellTimer.Stop();
            }
        }

        public void Resume()
        {
            StartTimer(false);
        }

        public void StartTimer()
        {
            StartTimer(false);
        }

        /// <summary>
        /// Starts rotating the groups; when the whole current group failed to start, it first moves
        /// on to the next group at once.
        /// </summary>
        public void StartTimer(bool isAllFailed)
        {
            lock (stateLock)
            {
                if (!IsRunning || !isOnWall || IsControlByDEC)
                {
                    return;
                }
                if (isAllFailed)
                {
                    MoveGroup(1);
                }
                StartDwellTimer();
            }
        }

        /// <summary>
        /// Records a pane's start result (from the wall; results of other players are not the
        /// pane's) for the status report.
        /// </summary>
        public void UpdateCellList(int panelId, bool isPlaying, bool isTvWall)
        {
            LogService.Debug(string.Format("TvWallSequencePlayController UpdateCellList {0}: {1}, {2}", panelId, isPlaying, isTvWall));
            lock (stateLock)
            {
                if (isTvWall && GetSelectCell(panelId) != null)
                {
                    groupResults[panelId] = isPlaying;
                }
            }
        }

        /// <summary>
        /// Puts the sequence's current group back on the wall and rotates again.
        /// </summary>
        public void StartSequenceWall()
        {
            lock (stateLock)
            {
                if (!IsRunning)
                {
                    return;
                }
                isOnWall = true;
                PlayCurrent();
                StartDwellTimer();
            }
        }

        /// <summary>
        /// Takes the sequence's video off the wall and stops rotating; the sequence keeps running
        /// (its panes, its place in the temp scene) until StartSequenceWall or Stop.
        /// </summary>
        public void StopSequenceWall()
        {
            lock (stateLock)
            {
                if (!IsRunning)
                {
                    return;
                }
                dwellTimer.Stop();
                StopVideo();
                isOnWall = false;
            }
        }

        public void Stop()
        {
            Stop(true, false);
        }

        public void Stop(bool isCloseVideo)
        {
            Stop(isCloseVideo, false);
        }

        /// <summary>
        /// Stops the sequence and releases its panes. isCloseVideo takes its video off the wall;
        /// isSaveTmpScene takes it out of the wall's temp scene, otherwise it stays there and
        /// RestoreSequences starts it again. A plan sequence stopped by hand pauses its plan. The
        /// main process is told when it can be reached.
        /// </summary>
        public void Stop(bool isCloseVideo, bool isSaveTmpScene)
        {
            LogService.Debug(string.Format("Enter TvWallSequencePlayController Stop {0}, {1}", isCloseVideo, isSaveTmpScene));
            TvWallSequenceEntity stopped = null;
            lock (stateLock)
            {
                dwellTimer.Stop();
                if (IsRunning)
                {
                    // The plan is paused before the sequence stops counting as running, so a plan
                    // scan does not start it again in between.
                    if (IsPlanController && SwitchPlan != null)
                    {
                        SwitchPlan.IsTmpPuased = true;
                    }
                    IsRunning = false;
                    if (isCloseVideo && isOnWall)
                    {
                        StopVideo();
                    }
                    if (isSaveTmpScene)
                    {
                        SaveTempScene(false);
                    }
                    stopped = CreateStatus(TvWallActionType.StopSequence, false);
                    stopped.IsCloseVideo = isCloseVideo;
                }
                ReleaseCells();
            }
            SendToMainProcess(stopped);
            LogService.Debug("Leave TvWallSequencePlayController Stop");
        }

        /// <summary>
        /// Stops a plan's sequence whose span has ended (the scanner has cleared IsPlanController)
        /// and takes it out of the wall's temp scene.
        /// </summary>
        public void StopPlanSequece(bool isCloseVideo)
        {
            Stop(isCloseVideo, true);
        }

        /// <summary>
        /// Sends the sequence's panes with their current cameras to the main process; RetCode 1
        /// tells that every pane of the current group failed to start.
        /// </summary>
        public void ReportStatusByServer()
        {
            TvWallSequenceEntity status;
            lock (stateLock)
            {
                status = CreateStatus(TvWallActionType.ReportStatus, false);
            }
            SendToMainProcess(status);
        }

        /// <summary>
        /// Sends the status of a sequence the decoder rotates: its whole camera list on its pane.
        /// </summary>
        public void ReportDecRequenceStatus()
        {
            TvWallSequenceEntity status;
            lock (stateLock)
            {
                status = CreateStatus(TvWallActionType.ReportStatus, true);
            }
            SendToMainProcess(status);
        }

        /// <summary>The sequence's pane with that window id, or null when it has none.</summary>
        public TvWallLivePlayerCell GetSelectCell(int panelId)
        {
            return SequenceCells.FirstOrDefault(p => p.WndId == panelId && p.SequenceController == this);
        }

        public bool ContainCell(int panelId)
        {
            return GetSelectCell(panelId) != null;
        }

        /// <summary>
        /// Puts each of the two panes in the other's place among the sequence's panes (after they
        /// swapped what they show) and records the change in the temp scene.
        /// </summary>
        internal void ExchangeCell(TvWallLivePlayerCell first, TvWallLivePlayerCell second)
        {
            lock (stateLock)
            {
                SequenceCells = SequenceCells.Select(p => p == first ? second : p == second ? first : p).ToList();
                if (IsRunning)
                {
                    SaveTempScene(true);
                }
            }
        }

        /// <summary>
        /// Plays on the pane what the sequence shows there now: its camera of the current group, or
        /// the patrol on the first pane of a sequence the decoder rotates; nothing while the
        /// sequence is stopped or off the wall.
        /// </summary>
        internal void PlayCell(TvWallLivePlayerCell pane)
        {
            lock (stateLock)
            {
                List<TvWallLivePlayerCell> cells = OwnedCells();
                int index = cells.IndexOf(pane);
                if (!IsRunning || !isOnWall || index < 0)
                {
                    pane.StopPlay();
                }
                else if (IsControlByDEC)
                {
                    if (index == 0)
                    {
                        pane.StartPatrol(GetPatrolXml());
                    }
                    else
                    {
                        pane.StopPlay();
                    }
                }
                else
                {
                    List<SequenceCameraEntity> group = CurrentGroup(cells.Count);
                    if (index < group.Count)
                    {
                        pane.StartPlay(group[index].CameraCode);
                    }
                    else
                    {
                        pane.StopPlay();
                    }
                }
            }
        }

        private void DwellTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (stateLock)
                {
                    // A tick that was already on its way when the timer stopped is dropped.
                    if (dwellTimer.Enabled)
                    {
                        MoveGroup(1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("TvWallSequencePlayController dwell timer failed", ex);
            }
        }

        private List<TvWallLivePlayerCell> OwnedCells()
        {
            return SequenceCells.Where(p => p.SequenceController == this).ToList();
        }

        private void ClaimCells()
        {
            foreach (TvWallLivePlayerCell pane in SequenceCells)
            {
                pane.SequenceController = this;
                pane.SceneItemType = TVWallSceneItemType.Sequence;
                pane.SetSequenceId(Sequence == null ? string.Empty : Sequence.SequenceID);
                pane.SequenceGuid = sequenceGuid;
                pane.SwitchBrowseType = BrowseType;
            }
        }

        private void ReleaseCells()
        {
            foreach (TvWallLivePlayerCell pane in OwnedCells())
            {
                pane.SequenceController = null;
                pane.SceneItemType = TVWallSceneItemType.None;
                pane.SetSequenceId(string.Empty);
                pane.SequenceGuid = string.Empty;
            }
        }

        /// <summary>
        /// The current group: the cameras from groupStart on, one per pane (as many as there are
        /// cameras at most), continuing at the list's start after its end.
        /// </summary>
        private List<SequenceCameraEntity> CurrentGroup(int paneCount)
        {
            List<SequenceCameraEntity> cameras = Cameras;
            int size = Math.Min(paneCount, cameras.Count);
            return Enumerable.Range(0, size).Select(i => cameras[(groupStart + i) % cameras.Count]).ToList();
        }

        /// <summary>
        /// Moves the given number of groups on (back when negative), wrapping around the camera
        /// list, and plays the group then current.
        /// </summary>
        private void MoveGroup(int groups)
        {
            int cameraCount = Cameras.Count;
            int size = Math.Min(OwnedCells().Count, cameraCount);
            if (!IsRunning || IsControlByDEC || size == 0)
            {
                return;
            }
            groupStart = ((groupStart + groups * size) % cameraCount + cameraCount) % cameraCount;
            PlayCurrent();
        }

        /// <summary>
        /// Plays the current group on the panes, or hands the camera list to the decoder of the
        /// first pane; nothing while the sequence is off the wall.
        /// </summary>
        private void PlayCurrent()
        {
            if (!isOnWall)
            {
                return;
            }
            groupResults.Clear();
            List<TvWallLivePlayerCell> cells = OwnedCells();
            if (cells.Count == 0)
            {
                return;
            }
            if (IsControlByDEC)
            {
                cells[0].StartPatrol(GetPatrolXml());
                return;
            }
            List<SequenceCameraEntity> group = CurrentGroup(cells.Count);
            for (int i = 0; i < group.Count; i++)
            {
                cells[i].StartPlay(group[i].CameraCode);
            }
            // The countdown starts again with each group: the longest dwell time of its cameras.
            dwellTimer.Interval = Math.Max(1, group.Max(c => c.DwellTime)) * 1000.0;
        }

        private void StartDwellTimer()
        {
            if (!IsControlByDEC)
            {
                dwellTimer.Start();
            }
        }

        /// <summary>
        /// Takes the sequence's video off the wall: the current group's panes, or the patrol pane.
        /// </summary>
        private void StopVideo()
        {
            List<TvWallLivePlayerCell> cells = OwnedCells();
            int playing = IsControlByDEC ? Math.Min(1, cells.Count) : CurrentGroup(cells.Count).Count;
            foreach (TvWallLivePlayerCell pane in cells.Take(playing))
            {
                pane.StopPlay();
            }
        }

        /// <summary>
        /// Puts the sequence's panes into the wall's temp scene as sequence items (replacing what
        /// the scene had on them, and the items of this sequence's earlier runs that no running
        /// sequence holds, such as the run that a restore starts again), or takes the sequence's
        /// items out of it.
        /// </summary>
        private void SaveTempScene(bool withSequence)
        {
            List<TvWallLivePlayerCell> cells = OwnedCells();
            List<int> wndIds = cells.Select(p => p.WndId).ToList();
            string sequenceId = Sequence.SequenceID;
            List<string> runningGuids;
            lock (TvWallController.SequencePlayControllers)
            {
                runningGuids = TvWallController.SequencePlayControllers.Where(p => p.IsRunning).Select(p => p.sequenceGuid).ToList();
            }
            int ret = tvwallCommon.UpdateTempScenario(TvWallID, scenario =>
            {
                scenario.SceneItemList.RemoveAll(item => item.SequenceGuid == sequenceGuid || (withSequence
                    && (wndIds.Contains(item.CellID) || (item.ChildPanelName == sequenceId && !runningGuids.Contains(item.SequenceGuid)))));
                if (withSequence)
                {
                    scenario.BrowseType = BrowseType;
                    scenario.SceneItemList.AddRange(cells.Select(p => new TVWallSceneItemEntity
                    {
                        CellID = p.WndId,
                        SceneItemType = TVWallSceneItemType.Sequence,
                        ChildPanelName = sequenceId,
                        BrowseType = BrowseType,
                        SequenceGuid = sequenceGuid
                    }));
                }
            });
            if (ret != 0)
            {
                LogService.Error(string.Format("TvWallSequencePlayController: temp scene of TvWall {0} not saved: {1}", TvWallID, ret));
            }
        }

        /// <summary>
        /// The sequence's cameras as the decoder's patrol list.
        /// </summary>
        private string GetPatrolXml()
        {
            return new XElement("Content", new XElement("CameraList", Cameras.Select(c =>
                new XElement("Camera", new XElement("CameraCode", c.CameraCode), new XElement("DwellTime", c.DwellTime)))))
                .ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The sequence's message to the main process: its panes with their current cameras, or
        /// (wholeList) every camera of the list on its first pane.
        /// </summary>
        private TvWallSequenceEntity CreateStatus(TvWallActionType actionType, bool wholeList)
        {
            List<TvWallLivePlayerCell> cells = OwnedCells();
            List<SequenceCameraEntity> group = CurrentGroup(cells.Count);
            List<SequenceCellEntity> cellList = wholeList
                ? cells.Take(1).SelectMany(pane => Cameras.Select(c => new SequenceCellEntity { CellID = pane.WndId, CameraCode = c.CameraCode })).ToList()
                : cells.Select((pane, i) => new SequenceCellEntity { CellID = pane.WndId, CameraCode = i < group.Count ? group[i].CameraCode : string.Empty }).ToList();
            int groupPanes = IsControlByDEC ? Math.Min(1, cells.Count) : group.Count;
            bool allFailed = groupPanes > 0 && groupResults.Count >= groupPanes && groupResults.Values.All(playing => !playing);
            return new TvWallSequenceEntity
            {
                TVWallID = TvWallID,
                SequenceId = Sequence == null ? string.Empty : Sequence.SequenceID,
                SequenceCellList = cellList,
                ActionType = actionType,
                RetCode = allFailed ? 1 : 0
            };
        }

        private static void SendToMainProcess(TvWallSequenceEntity entity)
        {
            if (entity == null || !BackGroundWorker.CanSendDataToMainProcess)
            {
                return;
            }
            BackGroundWorker.SendTvWallSeqenceEventData(entity);
        }
    }
}
