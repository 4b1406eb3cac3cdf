using System.Collections.Generic;
using System.Linq;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.OCX;
using JALLATIX.EIVS.CoreService.Exceptions;

namespace JALLATIX.CU.CommonBusiness
{
    /// <summary>
    /// The platform's TV walls and their layouts.
    /// </summary>
    public static class TVWallLayOutBusiness
    {
        /// <summary>
        /// The platform's walls (without layouts); TVU walls only when they are used. Throws an
        /// IVSException when the platform answers an error.
        /// </summary>
        public static List<TVWallInfoEntity> QueryTVWallList(bool useTvu)
        {
            return OcxAnswer.GetList<TVWallInfoEntity>(IVSSdk.OcxInstance.IVS_OCX_GetTVWallList(), "TVWallList")
                .Where(wall => useTvu || !wall.IsTvu)
                .ToList();
        }

        /// <summary>
        /// The layout of a wall: its cells with their window ids and decoder channels. Throws an
        /// IVSException with the platform's code when it answers an error, and when the wall is a
        /// TVU wall that is not used.
        /// </summary>
        public static TVWallLayoutEntity GetTVWallInfoByID(uint tvwallId, bool useTvu)
        {
            TVWallInfoEntity wall = OcxAnswer.GetEntity<TVWallInfoEntity>(IVSSdk.OcxInstance.IVS_OCX_GetTVWallByID(tvwallId), "TVWall");
            if (wall == null)
            {
                throw new IVSException(OcxAnswer.FailCode, "The platform gave no TV wall " + tvwallId);
            }
            if (wall.IsTvu && !useTvu)
            {
                throw new IVSException(OcxAnswer.TvWallNotExistCode, "TV wall " + tvwallId + " is a TVU wall and TVU walls are not used");
            }
            return wall.Layout;
        }
    }
}
