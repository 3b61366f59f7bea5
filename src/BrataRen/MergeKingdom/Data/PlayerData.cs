using System.Collections.Generic;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// Persisted player state.
    /// </summary>
    public class PlayerData
    {
        public double softCurrency;
        public int hardCurrency;
        public int experience;
        public int trophies;
        public string rankId;
        public List<string> passedRanks = new List<string>();
        public string kingdomName;
        public List<string> discoveredItems = new List<string>();
        /// <summary>
        /// Server time (seconds since 1970) of the last save.
        /// </summary>
        public double savedTime;
        public Dictionary<string, int> packsPurchaseCount = new Dictionary<string, int>();
        public bool starterPackPurchase;
        public float starterPackRemainingTime;
        /// <summary>
        /// Purchases of each shop item.
        /// </summary>
        public Dictionary<string, int> shopPurchaseCount = new Dictionary<string, int>();
        public List<string> unlockedShopItems = new List<string>();
        public List<TimedShopSlotData> timedShopSlots = new List<TimedShopSlotData>();
        public float timedShopRemainingTime;
        public bool hasShownStarterPack;
        public bool hasAskedForReview;
        public List<PlayerHeroQuestObject> heroQuestObjects = new List<PlayerHeroQuestObject>();
        public List<string> completedMissions = new List<string>();
        /// <summary>
        /// The hero object ids of the battle team.
        /// </summary>
        public List<string> teamHeroes = new List<string>();
        public int battleTokens;
        public PlayerDungeonCampaignData playerDungeonCampaignData = new PlayerDungeonCampaignData();
    }

    /// <summary>
    /// One hero quest of the player and its state ("in_progress", "completed").
    /// </summary>
    public class PlayerHeroQuestObject
    {
        public string questState;
    }
}
