using System.Collections.Generic;

namespace JALLATIX.CU.Entity.DTO
{
    /// <summary>
    /// The scene a wall shows, read back from its temp scenario.
    /// </summary>
    public class TVWallTVSceneEntity
    {
        public TVWallBrowseType BrowseType { get; set; }

        public List<TVWallSceneItemEntity> SceneItemList { get; set; }
    }
}
