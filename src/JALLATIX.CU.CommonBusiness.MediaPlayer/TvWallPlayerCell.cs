using JALLATIX.CU.Entity;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.Entity.Enums;

namespace JALLATIX.CU.CommonBusiness.MediaPlayer
{
    /// <summary>
    /// A pane of a TV wall: one player window of a layout cell, with what it shows (a camera, an
    /// alarm camera or a sequence) as the wall's scene records it.
    /// </summary>
    public abstract class TvWallPlayerCell
    {
        private string sequenceId = string.Empty;

        private string alarmCameraCode = string.Empty;

        protected TvWallPlayerCell(TVWallPlayer player, int wndId, TVWallInfoEntity tvWall)
        {
            Player = player;
            WndId = wndId;
            OwnTvWall = tvWall;
            DecodeID = string.Empty;
            CameraCode = string.Empty;
            SequenceGuid = string.Empty;
        }

        /// <summary>The wall the pane belongs to.</summary>
        public TVWallInfoEntity OwnTvWall { get; private set; }

        /// <summary>The pane's player window id on the wall.</summary>
        public int WndId { get; set; }

        /// <summary>The decoder channel that shows the window; empty when it has none.</summary>
        public string DecodeID { get; set; }

        /// <summary>The camera the pane shows; for a sequence item of the scene, the sequence id.</summary>
        public string CameraCode { get; set; }

        public WndType WndType { get; set; }

        /// <summary>Whether the pane shows an alarm (sequences leave such panes alone unless allowed).</summary>
        public bool IsAlarmWnd
        {
            get { return WndType == WndType.AlarmPlay; }
        }

        public TVWallPaneStatus PaneStatus { get; set; }

        /// <summary>Whether the scene holds a sequence on the pane.</summary>
        public TVWallSceneItemType SceneItemType { get; set; }

        /// <summary>The run of the sequence on the pane; the panes of one run share it.</summary>
        public string SequenceGuid { get; set; }

        /// <summary>How the sequence on the pane is shown.</summary>
        public TVWallBrowseType SwitchBrowseType { get; set; }

        protected TVWallPlayer Player { get; private set; }

        /// <summary>
        /// The camera the pane plays when it is not driven by a sequence: the alarm's camera on an
        /// alarm pane, its camera otherwise.
        /// </summary>
        protected string ShownCameraCode
        {
            get { return IsAlarmWnd && !string.IsNullOrEmpty(alarmCameraCode) ? alarmCameraCode : CameraCode; }
        }

        /// <summary>The sequence on the pane; empty when there is none.</summary>
        public string GetSequenceId()
        {
            return sequenceId;
        }

        public void SetSequenceId(string id)
        {
            sequenceId = id ?? string.Empty;
        }

        /// <summary>The camera of the alarm an alarm pane shows.</summary>
        public void SetAlarmCameraCode(string code)
        {
            alarmCameraCode = code ?? string.Empty;
        }

        /// <summary>
        /// Swaps what this pane and the other show (cameras, window type and status, scene item and
        /// sequence) and plays both anew on their windows.
        /// </summary>
        public virtual void SwitchCell(TvWallPlayerCell other)
        {
            if (other == null || other == this)
            {
                return;
            }
            (CameraCode, other.CameraCode) = (other.CameraCode, CameraCode);
            (alarmCameraCode, other.alarmCameraCode) = (other.alarmCameraCode, alarmCameraCode);
            (WndType, other.WndType) = (other.WndType, WndType);
            (PaneStatus, other.PaneStatus) = (other.PaneStatus, PaneStatus);
            (SceneItemType, other.SceneItemType) = (other.SceneItemType, SceneItemType);
            (sequenceId, other.sequenceId) = (other.sequenceId, sequenceId);
            (SequenceGuid, other.SequenceGuid) = (other.SequenceGuid, SequenceGuid);
            (SwitchBrowseType, other.SwitchBrowseType) = (other.SwitchBrowseType, SwitchBrowseType);
            PlayShown();
            other.PlayShown();
        }

        /// <summary>
        /// Plays on the pane's window what the pane shows now (after a switch).
        /// </summary>
        protected abstract void PlayShown();
    }
}
