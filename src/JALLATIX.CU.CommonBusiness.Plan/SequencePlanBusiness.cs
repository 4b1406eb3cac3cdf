using System.Collections.Generic;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.OCX;

namespace JALLATIX.CU.CommonBusiness.Plan
{
    public static class SequencePlanBusiness
    {
        /// <summary>
        /// The platform's sequence plans for TV walls. Throws an IVSException when the platform
        /// answers an error, so the plan scanner keeps the plans it has.
        /// </summary>
        public static List<CameraSwitchPlanEntity> GetSequencePlanListTvWall()
        {
            return OcxAnswer.GetList<CameraSwitchPlanEntity>(IVSSdk.OcxInstance.IVS_OCX_GetCameraSwitchPlanList(), "CameraSwitchPlanList");
        }
    }
}
