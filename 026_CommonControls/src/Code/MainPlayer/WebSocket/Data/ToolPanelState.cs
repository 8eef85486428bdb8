/*
 * Records each dock panel's ID and whether it is visible, so the panel layout can be reported as a
 * list. CreateFromAppDockPanel asks the docking manager about visibility and returns null for a
 * null panel.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
    public class ToolPanelState
    {
        public MainDockingManager.AppDockPanel.PanelID panelID;
        public bool isVisible;

        public static ToolPanelState CreateFromAppDockPanel(MainDockingManager mdm, MainDockingManager.AppDockPanel adp)
        {
            if (adp == null)
            {
                return null;
            }

            return new ToolPanelState()
            {
                panelID = adp.panelID,
                isVisible = mdm.IsPanelVisible(adp)
            };
        }

        public static List<ToolPanelState> GetAllToolPanelStateFromMainDockingManager(MainDockingManager mdm)
        {
            // Both DynamicCreated IDs are excluded, and every other panel in appDockPanels becomes
            // one entry in the manager's order.
            return (from adp in mdm.appDockPanels
                    where adp.panelID != MainDockingManager.AppDockPanel.PanelID.DynamicCreated &&
                          adp.panelID != MainDockingManager.AppDockPanel.PanelID.DynamicCreatedAndPersist
                    select CreateFromAppDockPanel(mdm, adp))
                    .ToList();
        }
    }
}
