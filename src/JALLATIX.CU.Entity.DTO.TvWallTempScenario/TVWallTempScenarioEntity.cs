using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO.TvWallTempScenario
{
    /// <summary>
    /// A wall's temp scenario as the platform keeps it (IVS_OCX_SetTVWallTempScenario /
    /// IVS_OCX_GetTVWallTempScenario, one per wall).
    /// </summary>
    [XmlRoot("TVWallTempScenario")]
    public class TVWallTempScenarioEntity
    {
        public int TVWallID { get; set; }

        public TVWallBrowseType BrowseType { get; set; }

        [XmlArrayItem("SceneItem")]
        public List<TVWallSceneItemEntity> SceneItemList { get; set; }
    }
}
