using JALLATIX.CU.Entity.Enums;
using System.Xml.Serialization;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// A pane of the wall's scene: a camera (ChildPanelName is its code) or, for a sequence item,
    /// the sequence (ChildPanelName is the sequence id) with its browse type and run guid.
    /// </summary>
    [XmlRoot("SceneItem")]
    public class TVWallSceneItemEntity
    {
        public int CellID { get; set; }

        public TVWallSceneItemType SceneItemType { get; set; }

        public string ChildPanelName { get; set; }

        public bool IsAlarm { get; set; }

        public TVWallPaneStatus PaneStatus { get; set; }

        public TVWallBrowseType BrowseType { get; set; }

        public string SequenceGuid { get; set; }
    }
}
