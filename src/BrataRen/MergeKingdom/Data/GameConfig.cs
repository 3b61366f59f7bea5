using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// Game balance and configuration values (data/game_config).
    /// </summary>
    public class GameConfig
    {
        /// <summary>
        /// Experience needed for each player level, from level 0 up; the player is at the last
        /// level whose threshold the experience has reached.
        /// </summary>
        public int[] playerLevelExperience;
        public double startSoftCurrency;
        public int startHardCurrency;
        /// <summary>
        /// Soft currency the player can hold without any treasury; each treasury adds its
        /// object's goldCapacity.
        /// </summary>
        public double baseSoftCurrCapacity;
        public int defaultLevelNum;
        public string starterPackId;
        /// <summary>
        /// Seconds the starter pack is offered for.
        /// </summary>
        public int starterPackTime;
        public int starterPackLevelEnable;
        public string starterPackOnBuyAction_0;
        public string starterPackOnBuyAction_1;
        /// <summary>
        /// Seconds the timed shop's slots stay before they are restocked.
        /// </summary>
        public float timedShopDuration;
        public int timedShopSlots;
        public int timedShopItemsPerSlot;
        public Vector2 landIsFullCameraOffset;
        public Vector2 shopCameraScrollOffset;
        /// <summary>
        /// Seconds over which a cloud zone's clouds are cleared one by one.
        /// </summary>
        public float cloudClearTime;
        /// <summary>
        /// Gold from which the shop is open to the player.
        /// </summary>
        public double startCoinAmount;
        public int unlockMissionAtPlayerLevel;
        public int displayKingdomNameAtLevel;
        public int askForReviewAtLevel;
        /// <summary>
        /// The effect (fx id) shown when land of each tile type is healed.
        /// </summary>
        public Dictionary<string, string> tileHealEffects;
        public string[] battleNames;
        /// <summary>
        /// Seconds the versus dialog shows before the battle.
        /// </summary>
        public float battleUIWaitTime;
        public int startBattleTokens;
        public List<string> startTeamHeroes;
        public BattleReward tutorialBattleFirstReward;
        public BattleReward tutorialBattleSecondReward;
    }
}
