using BrataRen.MergeKingdom.Data;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// The effect that shows a hero's stats before and after a change, and the power it gained.
    /// </summary>
    public class AddedStatFX : MonoBehaviour
    {
        public Text contextText;
        public Text attackText;
        public Text healthText;
        public Text powerText;

        public void DisplayStats(string context, HeroStats oldStats, HeroStats newStats, string powerChangeText)
        {
            contextText.text = context;
            attackText.text = MergeKingdomUtils.GetFormattedCeilingValue(oldStats.attack) + " > " + MergeKingdomUtils.GetFormattedCeilingValue(newStats.attack);
            healthText.text = MergeKingdomUtils.GetFormattedCeilingValue(oldStats.health) + " > " + MergeKingdomUtils.GetFormattedCeilingValue(newStats.health);
            powerText.text = string.IsNullOrEmpty(powerChangeText) ? string.Empty : "+" + powerChangeText;
        }
    }
}
