using System;
using System.Collections.Generic;
using System.Linq;
using JALLATIX.CU.CommonBusiness.MediaPlayer;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.Entity.DTO.TvWallTempScenario;
using JALLATIX.CU.Entity.Enums;
using JALLATIX.CU.OCX;
using JALLATIX.CU.RemoteService;
using JALLATIX.EIVS.CoreService.Utils;

namespace JALLATIX.CU.CommonBusiness
{
    /// <summary>
    /// Wall panes and the wall's temp scene (kept on the platform, read back after a restart).
    /// </summary>
    public class TVWallCommonBusiness
    {
        /// <summary>
        /// Serializes the read-change-write of temp scenarios, so that sequences changing one wall's
        /// scene at the same time do not undo each other's change.
        /// </summary>
        private static readonly object tempScenarioLock = new object();

        /// <summary>
        /// The player window ids of a wall cell, from the control's text ("3" or "4,5"); none for an
        /// empty text or one that is not such a list.
        /// </summary>
        public List<int> GetPaneWndId(string windowsIndex)
        {
            List<int> wndIds = new List<int>();
            if (string.IsNullOrWhiteSpace(windowsIndex))
            {
                return wndIds;
            }
            foreach (string part in windowsIndex.Split(','))
            {
                int wndId;
                if (!int.TryParse(part.Trim(), out wndId))
                {
                    return new List<int>();
                }
                wndIds.Add(wndId);
            }
            return wndIds;
        }

        /// <summary>
        /// The wall's temp scene, or null when the platform keeps none for it.
        /// </summary>
        public TVWallTVSceneEntity GetTmpScene(int tvwallId)
        {
            TVWallTempScenarioEntity scenario = GetTempScenario(tvwallId);
            if (scenario == null)
            {
                return null;
            }
            return new TVWallTVSceneEntity { BrowseType = scenario.BrowseType, SceneItemList = scenario.SceneItemList };
        }

        /// <summary>
        /// Changes the wall's temp scenario on the platform (starting from an empty one when the
        /// wall has none) and returns the platform's result code.
        /// </summary>
        public int UpdateTempScenario(int tvwallId, Action<TVWallTempScenarioEntity> change)
        {
            lock (tempScenarioLock)
            {
                TVWallTempScenarioEntity scenario = GetTempScenario(tvwallId)
                    ?? new TVWallTempScenarioEntity { TVWallID = tvwallId, SceneItemList = new List<TVWallSceneItemEntity>() };
                change(scenario);
                return IVSSdk.OcxInstance.IVS_OCX_SetTVWallTempScenario(Serializer.SerializeToXml(scenario));
            }
        }

        /// <summary>
        /// Applies the scene items to the panes as TvWallController.UpdateTVWallCells does, then
        /// gives each sequence pane the browse type and run guid of its item, which RestoreSequence
        /// needs to start the sequence again; a pane whose sequence item the scene no longer holds
        /// is no sequence pane any more.
        /// </summary>
        public void UpdateTVWallCellsForSubProcess(List<TvWallPlayerCell> cellList, List<TVWallSceneItemEntity> itemList)
        {
            TvWallController.UpdateTVWallCells(cellList, itemList);
            if (cellList == null || itemList == null)
            {
                return;
            }
            foreach (TvWallPlayerCell cell in cellList.Where(p => p.SceneItemType == TVWallSceneItemType.Sequence))
            {
                TVWallSceneItemEntity item = itemList.FirstOrDefault(p => p.CellID == cell.WndId);
                if (item != null)
                {
                    cell.SwitchBrowseType = item.BrowseType;
                    cell.SequenceGuid = item.SequenceGuid;
                }
                else
                {
                    cell.SceneItemType = TVWallSceneItemType.None;
                    cell.SequenceGuid = string.Empty;
                    cell.SetSequenceId(string.Empty);
                }
            }
        }

        private static TVWallTempScenarioEntity GetTempScenario(int tvwallId)
        {
            TVWallTempScenarioEntity scenario = Serializer.DeserializeToEntity<TVWallTempScenarioEntity>(IVSSdk.OcxInstance.IVS_OCX_GetTVWallTempScenario((uint)tvwallId));
            if (scenario != null && scenario.SceneItemList == null)
            {
                scenario.SceneItemList = new List<TVWallSceneItemEntity>();
            }
            return scenario;
        }
    }
}
