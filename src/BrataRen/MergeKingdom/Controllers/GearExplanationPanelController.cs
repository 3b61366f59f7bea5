/*
 * Wires the close buttons of two explanation panels, "gear_explalation" and
 * "gear_equip_explanation", to one shared handler, so pressing either button closes both panels.
 * No controller is assigned to these panels; constructing the class only adds the button
 * listeners.
 */
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Tutorial;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.Controllers
{
    public class GearExplanationPanelController
    {
        private GramGUI gramGUI;

        public GearExplanationPanelController()
        {
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            var panelView = gramGUI.GetPanelView("gear_explalation");

            panelView.GetView<GramGUIButtonView>("close").button.onClick.AddListener(Close);

            var equipPanelView = gramGUI.GetPanelView("gear_equip_explanation");

            equipPanelView.GetView<GramGUIButtonView>("close").button.onClick.AddListener(Close);
        }

        private void Close()
        {
            gramGUI.ClosePanelView("gear_explalation");
            gramGUI.ClosePanelView("gear_equip_explanation");
        }
    }
}
