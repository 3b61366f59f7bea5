namespace BrataRen.MergeKingdom.UI.Controller
{
    /// <summary>
    /// The rank screen: which rank it shows, and how it moves there.
    /// </summary>
    public class RankPanelController
    {
        public static void FocusOnRank(string rankId, bool animate, bool rankUp = false)
        {
            UIDataContext.instance.SetValue("game.ui.rank.focus", rankId);
            UIDataContext.instance.SetValue("game.ui.rank.move", animate ? (rankUp ? "up" : "down") : "none");
        }
    }
}
