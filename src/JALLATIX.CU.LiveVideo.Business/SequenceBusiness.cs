using System;
using System.Collections.Generic;
using JALLATIX.CU.CommonBusiness;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.OCX;
using JALLATIX.EIVS.CoreService;

namespace JALLATIX.CU.LiveVideo.Business
{
    /// <summary>
    /// The platform's camera sequences and their plans.
    /// </summary>
    public class SequenceBusiness
    {
        /// <summary>
        /// The platform's sequences. Throws an IVSException when the platform answers an error.
        /// </summary>
        public List<SequenceEntity> GetSequenceList()
        {
            return OcxAnswer.GetList<SequenceEntity>(IVSSdk.OcxInstance.IVS_OCX_GetCameraSwitchList(), "SequenceList");
        }

        /// <summary>
        /// Removes the plans that bind the sequence to the wall from the platform (a plan whose wall
        /// is gone). Runs in the background, so failures are only logged.
        /// </summary>
        public void DelCameraSwitchPlanTvWall(int tvwallId, string cameraSwitchId)
        {
            try
            {
                LogService.DebugFormatted("Enter DelCameraSwitchPlanTvWall {0}, {1}", tvwallId, cameraSwitchId);
                int ret = IVSSdk.OcxInstance.IVS_OCX_DelCameraSwitchPlanTVWall((uint)tvwallId, cameraSwitchId);
                if (ret != 0)
                {
                    LogService.Error(string.Format("DelCameraSwitchPlanTvWall {0}, {1} failed: {2}", tvwallId, cameraSwitchId, ret));
                }
                LogService.Debug("Leave DelCameraSwitchPlanTvWall");
            }
            catch (Exception ex)
            {
                LogService.Error("DelCameraSwitchPlanTvWall failed", ex);
            }
        }
    }
}
