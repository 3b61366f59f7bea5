/*
 * Turns a remaining time in seconds into a gem speed-up cost at a per-minute rate. The first
 * method floors to whole minutes. The other two add a minute before multiplying and add one to the
 * result.
 */
using GameSparks.Core;
using BrataRen.Framework;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Utils;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.Meta
{
    public class MetaHelpers
    {
        /// <summary>
        /// Because minutes are floored, anything under 60 seconds costs 0. For example, 150 seconds
        /// at 2.5 per minute gives 2 minutes and a cost of 5.
        /// </summary>
        public static int CalculateGemSpeedUpCostPerMinute(double remainingTime, float costPerMinute)
        {
            var remainingMinutes = Mathf.FloorToInt((float)remainingTime / TimeUtils.SECONDS_PER_MINUTE);
            return Mathf.FloorToInt(costPerMinute * remainingMinutes);
        }

        /// <summary>
        /// Counts remainingTime in whole minutes plus one. For example, 1250 gives (int)20.8 + 1 = 21
        /// minutes.
        /// </summary>
        public static int CalculateGemSpeedUpCost(string id, float remainingTime)
        {
            var dataProvider = ServiceLocator.Instance.GetService<DataProvider>();

            var remainingMinutesCeil = (int)(remainingTime / TimeUtils.SECONDS_PER_MINUTE) + 1;

            // The +1 keeps the cost at 1 or more even when the per-minute rate is 0.
            return (int)(dataProvider.GetHCPerMinuteCost(id) * remainingMinutesCeil) + 1;
        }

        /// <summary>
        /// Uses the same formula as CalculateGemSpeedUpCost, but the caller supplies the rate. For
        /// example, 0 seconds at rate 0 gives (int)(0 * 1) + 1 = 1.
        /// </summary>
        public static int GetTimedCost(float currentTime, float hcPerMinuteCost)
        {
            var remainingMinutesCeil = (int)(currentTime / TimeUtils.SECONDS_PER_MINUTE) + 1;

            return (int)(hcPerMinuteCost * remainingMinutesCeil) + 1;
        }
    }
}
