using BrataRen.Framework.GUI;
using BrataRen.Framework.Services;

namespace BrataRen.MergeKingdom.UI.Controller
{
    /// <summary>
    /// The rank screen: which rank it shows, and how it moves there. Its close button goes back to
    /// the game.
    /// </summary>
    public class RankPanelController
    {
        public RankPanelController()
        {
            GramGUI gramGUI = ServiceLocator.Instance.GetService<GramGUI>();
            gramGUI.GetPanelView("rank").GetView<GramGUIButtonView>("close").AddListener(() => gramGUI.ChangeState("game"));
        }

        public static void FocusOnRank(string rankId, bool animate, bool rankUp = false)
        {
            UIDataContext.instance.SetValue("game.ui.rank.focus", rankId);
            UIDataContext.instance.SetValue("game.ui.rank.move", animate ? (rankUp ? "up" : "down") : "none");
        }
    }
}
