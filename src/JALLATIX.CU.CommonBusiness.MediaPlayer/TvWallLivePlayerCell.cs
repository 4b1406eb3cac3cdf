using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.LiveVideo.Business;
using JALLATIX.EIVS.CoreService;

namespace JALLATIX.CU.CommonBusiness.MediaPlayer
{
    /// <summary>
    /// A wall pane that plays live video on its window through the TV-wall player, by itself or
    /// for the sequence that owns it.
    /// </summary>
    public class TvWallLivePlayerCell : TvWallPlayerCell
    {
        /// <param name="player">The player the pane plays through.</param>
        /// <param name="cell">The layout cell the window belongs to; the caller sets the window's decoder channel.</param>
        /// <param name="wndId">The pane's player window id.</param>
        /// <param name="tvWall">The wall.</param>
        public TvWallLivePlayerCell(TVWallPlayer player, TVWallCellEntity cell, int wndId, TVWallInfoEntity tvWall)
            : base(player, wndId, tvWall)
        {
        }

        /// <summary>Whether the window's decoder channel is driven through the decoder's own SDK.</summary>
        public bool IsHWSDK { get; set; }

        /// <summary>The sequence that owns the pane; null when none does.</summary>
        public TvWallSequencePlayController SequenceController { get; set; }

        /// <summary>
        /// Plays the camera's live video on the pane's window; returns the control's result code.
        /// </summary>
        public int StartPlay(string cameraCode)
        {
            CameraCode = cameraCode;
            return Play(cameraCode);
        }

        /// <summary>
        /// Hands the cameras to the window's decoder, which shows them in turn; returns the
        /// control's result code.
        /// </summary>
        public int StartPatrol(string cameraListXml)
        {
            CameraCode = string.Empty;
            return CheckResult("StartPatrol", Player.StartPatrol(OwnTvWall.ID, cameraListXml, WndId));
        }

        /// <summary>
        /// Takes the pane's video off its window; returns the control's result code.
        /// </summary>
        public int StopPlay()
        {
            CameraCode = string.Empty;
            return CheckResult("StopPlay", Player.StopRealPlay(OwnTvWall.ID, WndId));
        }

        /// <summary>
        /// Swaps what the panes show, their sequences included: each sequence takes the other pane
        /// in this pane's place.
        /// </summary>
        public override void SwitchCell(TvWallPlayerCell other)
        {
            TvWallLivePlayerCell otherLive = other as TvWallLivePlayerCell;
            if (otherLive != null && otherLive != this)
            {
                TvWallSequencePlayController mine = SequenceController;
                TvWallSequencePlayController theirs = otherLive.SequenceController;
                SequenceController = theirs;
                otherLive.SequenceController = mine;
                if (mine != null)
                {
                    mine.ExchangeCell(this, otherLive);
                }
                if (theirs != null && theirs != mine)
                {
                    theirs.ExchangeCell(this, otherLive);
                }
            }
            base.SwitchCell(other);
        }

        /// <summary>
        /// A sequence pane plays what its sequence shows there; any other pane plays its camera, or
        /// nothing when it has none.
        /// </summary>
        protected override void PlayShown()
        {
            TvWallSequencePlayController controller = SequenceController;
            if (controller != null)
            {
                controller.PlayCell(this);
            }
            else if (string.IsNullOrEmpty(ShownCameraCode))
            {
                StopPlay();
            }
            else
            {
                Play(ShownCameraCode);
            }
        }

        private int Play(string cameraCode)
        {
            return CheckResult("StartPlay " + cameraCode, Player.StartRealPlay(OwnTvWall.ID, cameraCode, WndId));
        }

        private int CheckResult(string action, int ret)
        {
            if (ret != 0)
            {
                LogService.Error(string.Format("TvWall {0} pane {1}: {2} failed: {3}", OwnTvWall.ID, WndId, action, ret));
            }
            return ret;
        }
    }
}
