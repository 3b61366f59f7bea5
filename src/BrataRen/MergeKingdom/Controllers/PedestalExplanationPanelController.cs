/*
 * Wires the close button of the "pedestal_explanation" panel; closing first sends the tutorial
 * system a "move_next" notification and then closes the panel.
 */
using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;
using BrataRen.Framework.Tutorial;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.Controllers
{
    public class PedestalExplanationPanelController
    {
        private GramGUI gramGUI;

        public PedestalExplanationPanelController()
        {
            gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            var panelView = gramGUI.GetPanelView("pedestal_explanation");

            panelView.GetView<GramGUIButtonView>("close").button.onClick.AddListener(Close);
        }

        private void Close()
        {
            TutorialSystem.Notify("move_next");
            gramGUI.ClosePanelView("pedestal_explanation");
        }
    }
}
