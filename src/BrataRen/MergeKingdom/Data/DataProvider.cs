using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using Entitas;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// The game's data: the static blobs under Resources/data (read once, by id), the player's
    /// data (id "playerData"), and the rules over them: currencies, progress, discovery and hero
    /// stats.
    /// </summary>
    public class DataProvider : IService
    {
        public const string PLAYER_DATA = "playerData";

        private readonly Dictionary<string, object> blobs = new Dictionary<string, object>();
        private Dictionary<string, ObjectDataVO> objects;
        private PlayerData playerData;

        public void Awake()
        {
        }

        public void Start()
        {
        }

        /// <summary>
        /// The blob data/dataId as T; "playerData" is the player's data. extra is not used.
        /// </summary>
        public T GetData<T>(string dataId, object extra = null)
        {
            if (dataId == PLAYER_DATA)
            {
                return (T)(object)playerData;
            }
            object blob;
            if (!blobs.TryGetValue(dataId, out blob))
            {
                blob = JsonConvert.DeserializeObject<T>(Resources.Load<TextAsset>("data/" + dataId).text);
                blobs[dataId] = blob;
            }
            return (T)blob;
        }

        public GameConfig GetGameConfig()
        {
            return GetData<GameConfig>("game_config");
        }

        public PlayerData GetPlayerData()
        {
            return playerData;
        }

        public void SetPlayerData(PlayerData data)
        {
            playerData = data;
        }

        #region Objects
        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public ObjectDataVO GetObject(string objectId)
        {
            if (objects == null)
            {
                objects = new Dictionary<string, ObjectDataVO>();
                foreach (ObjectDataVO data in GetData<ObjectDataRoot>("object_data").root)
                {
                    objects[data.id] = data;
                }
            }
            ObjectDataVO objectData;
            return objectId != null && objects.TryGetValue(objectId, out objectData) ? objectData : null;
        }

        public ObjectDataVO GetObjectFast(string objectId)
        {
            return GetObject(objectId);
        }

        public List<ObjectDataVO> GetObjects(GameObjectType type)
        {
            return GetData<ObjectDataRoot>("object_data").root.FindAll(o => o.objectType == type);
        }

        /// <summary>
        /// The object's footprint; an object without one covers its anchor cell alone.
        /// </summary>
        public FootprintDataVO GetObjectFootPrint(string objectId)
        {
            ObjectDataVO objectData = GetObject(objectId);
            return objectData != null && objectData.footprint != null ? objectData.footprint : new FootprintDataVO { slots = new[] { "X" } };
        }

        public float GetHCPerMinuteCost(string objectId)
        {
            return GetObject(objectId).hcPerMinuteCost;
        }
        #endregion

        #region Currencies
        public double GetSoftCurrency()
        {
            return playerData.softCurrency;
        }

        /// <summary>
        /// The base capacity plus the capacity of every treasury in the world.
        /// </summary>
        public double GetMaxSoftCurrCapacity()
        {
            double capacity = GetGameConfig().baseSoftCurrCapacity;
            foreach (Entity entity in Pools.sharedInstance.game.GetEntities(GameMatcher.GameObject))
            {
                if (entity.gameObject.type == GameObjectType.TREASURY)
                {
                    capacity += GetObject(entity.gameObject.id).goldCapacity;
                }
            }
            return capacity;
        }

        /// <summary>
        /// With capToMax the balance stops at the capacity (what is already above it stays);
        /// without, it may pass it.
        /// </summary>
        public void AddSoftCurrency(double amount, bool capToMax)
        {
            double balance = playerData.softCurrency + amount;
            if (capToMax)
            {
                balance = Math.Min(balance, Math.Max(GetMaxSoftCurrCapacity(), playerData.softCurrency));
            }
            playerData.softCurrency = balance;
        }

        /// <summary>
        /// Spends the gold if the player has that much; false, and nothing spent, otherwise.
        /// </summary>
        public bool SpendGold(double amount)
        {
            if (playerData.softCurrency < amount)
            {
                return false;
            }
            playerData.softCurrency -= amount;
            return true;
        }

        public bool HasHC(double amount)
        {
            return playerData.hardCurrency >= amount;
        }

        /// <summary>
        /// Callers check HasHC first.
        /// </summary>
        public void SpendGem(double amount)
        {
            playerData.hardCurrency -= (int)Math.Ceiling(amount);
        }

        public void AddHardCurrency(int amount)
        {
            playerData.hardCurrency += amount;
        }
        #endregion

        #region Progress
        /// <summary>
        /// The last level whose experience threshold the player has reached, from 0.
        /// </summary>
        public int GetPlayerLevel()
        {
            int[] thresholds = GetGameConfig().playerLevelExperience;
            int level = 0;
            while (level + 1 < thresholds.Length && playerData.experience >= thresholds[level + 1])
            {
                level++;
            }
            return level;
        }

        /// <summary>
        /// Levels are shown from 1.
        /// </summary>
        public int GetPlayerLevelForUI()
        {
            return GetPlayerLevel() + 1;
        }

        public RankData GetRankData(string rankId)
        {
            return GetData<RankDataRoot>("ranks").root.Find(r => r.rankId == rankId);
        }

        /// <summary>
        /// The highest rank whose trophy minimum is reached.
        /// </summary>
        public RankData GetCurrentRank(int trophies)
        {
            RankData current = null;
            foreach (RankData rank in GetData<RankDataRoot>("ranks").root)
            {
                if (trophies >= rank.minTrophies && (current == null || rank.index > current.index))
                {
                    current = rank;
                }
            }
            return current;
        }

        /// <summary>
        /// True the first time an object is discovered.
        /// </summary>
        public bool DiscoverItem(string objectId)
        {
            if (HasDiscoveredItem(objectId))
            {
                return false;
            }
            playerData.discoveredItems.Add(objectId);
            return true;
        }

        public bool HasDiscoveredItem(string objectId)
        {
            return playerData.discoveredItems.Contains(objectId);
        }

        /// <summary>
        /// The shop opens once the player has the start coin amount.
        /// </summary>
        public bool IsShopEnabled()
        {
            return playerData.softCurrency >= GetGameConfig().startCoinAmount;
        }

        /// <summary>
        /// True once, when the player first reaches the review level.
        /// </summary>
        public bool GetAskForReview()
        {
            if (playerData.hasAskedForReview || GetPlayerLevel() < GetGameConfig().askForReviewAtLevel)
            {
                return false;
            }
            playerData.hasAskedForReview = true;
            return true;
        }

        public string GetTileHealEffectPathForTile(string tileTypeId)
        {
            return GetGameConfig().tileHealEffects[tileTypeId];
        }
        #endregion

        #region Heroes
        /// <summary>
        /// Level stats (a level every experiencePerLevel from level 1), raised a tenth per
        /// promotion and a twentieth per star, plus what the gear adds.
        /// </summary>
        public HeroStats CalculateHeroStats(GameObjectType heroType, float experience, int promotionLevel, int starLevel, List<string> gearIds)
        {
            HeroStatsData data = GetData<HeroStatsDataRoot>("hero_stats").root.Find(h => h.heroType == heroType);
            int level = 1 + (int)(experience / data.experiencePerLevel);
            float factor = (1f + 0.1f * promotionLevel) * (1f + 0.05f * starLevel);
            HeroStats stats = new HeroStats
            {
                attack = (data.attack + data.attackPerLevel * (level - 1)) * factor,
                health = (data.health + data.healthPerLevel * (level - 1)) * factor
            };
            List<GearData> gears = GetData<GearDataRoot>("gear_data").root;
            foreach (string gearId in gearIds)
            {
                GearData gear = gears.Find(g => g.gearId == gearId);
                if (gear != null)
                {
                    stats.attack += gear.attack;
                    stats.health += gear.health;
                }
            }
            return stats;
        }

        /// <summary>
        /// A hero's power: its attack counts twice, its health once.
        /// </summary>
        public float GetHeroPower(GameObjectType heroType, float experience, int promotionLevel, int starLevel, List<string> gearIds)
        {
            HeroStats stats = CalculateHeroStats(heroType, experience, promotionLevel, starLevel, gearIds);
            return stats.attack * 2f + stats.health;
        }
        #endregion

        #region Shop
        public ShopItemDataVO GetShopItemById(string shopItemId)
        {
            return GetData<ShopItemDataRoot>("shop_items").root.Find(i => i.id == shopItemId);
        }

        /// <summary>
        /// The item's price, raised by priceIncrease for each time it was bought.
        /// </summary>
        public double GetPurchaseCostOfObjectId(string objectId)
        {
            ShopItemDataVO item = GetShopItemById(objectId);
            int bought;
            playerData.shopPurchaseCount.TryGetValue(objectId, out bought);
            return item.price + item.priceIncrease * bought;
        }

        public void AddObjectIdPurchaseCount(string shopItemId, int count)
        {
            int bought;
            playerData.shopPurchaseCount.TryGetValue(shopItemId, out bought);
            playerData.shopPurchaseCount[shopItemId] = bought + count;
        }

        public void SetHasUnlockedItemInShop(string objectId)
        {
            if (!HasUnlockedItemInShop(objectId))
            {
                playerData.unlockedShopItems.Add(objectId);
            }
        }

        public bool HasUnlockedItemInShop(string objectId)
        {
            return playerData.unlockedShopItems.Contains(objectId);
        }

        public List<TimedShopSlotData> GetTimedShopSlotData()
        {
            return playerData.timedShopSlots;
        }

        public int GetNumTimedObjectRemaining(int slot)
        {
            return slot >= 0 && slot < playerData.timedShopSlots.Count ? playerData.timedShopSlots[slot].remaining : 0;
        }

        public void DeductTimedItemCount(int slot)
        {
            playerData.timedShopSlots[slot].remaining--;
        }

        public float GetTimedShopItemsRemainingTime()
        {
            return playerData.timedShopRemainingTime;
        }

        public void SetTimedShopItemsRemainingTime(float time)
        {
            playerData.timedShopRemainingTime = time;
        }

        /// <summary>
        /// Restocks the timed shop: each slot gets a random timed item, and the time starts again.
        /// </summary>
        public void ClearTimedShopItems()
        {
            GameConfig config = GetGameConfig();
            List<ShopItemDataVO> timed = GetData<ShopItemDataRoot>("shop_items").root.FindAll(i => i.shopCategory == ShopItemCategory.TIMED_ITEM);
            playerData.timedShopSlots.Clear();
            for (int slot = 0; slot < config.timedShopSlots && timed.Count > 0; slot++)
            {
                playerData.timedShopSlots.Add(new TimedShopSlotData { shopItemId = timed[UnityEngine.Random.Range(0, timed.Count)].id, remaining = config.timedShopItemsPerSlot });
            }
            playerData.timedShopRemainingTime = config.timedShopDuration;
        }
        #endregion

        #region Battles
        /// <summary>
        /// The dungeon level the player is at.
        /// </summary>
        public int GetPlayerCampaignProgression()
        {
            return playerData.playerDungeonCampaignData.currentLevel;
        }

        public void ConsumeBattleToken()
        {
            playerData.battleTokens = Math.Max(0, playerData.battleTokens - 1);
        }

        /// <summary>
        /// A reward drawn by weight.
        /// </summary>
        public BattleReward GetWeightedBattleReward()
        {
            List<BattleReward> rewards = GetData<BattleRewardRoot>("battle_rewards").root;
            int total = 0;
            rewards.ForEach(r => total += r.weight);
            int roll = UnityEngine.Random.Range(0, total);
            foreach (BattleReward reward in rewards)
            {
                roll -= reward.weight;
                if (roll < 0)
                {
                    return reward;
                }
            }
            return null;
        }

        public DungeonCampaignData GetDungeonCampaignData(int level)
        {
            return GetData<DungeonCampaignDataRoot>("dungeon_levels").root.Find(d => d.level == level);
        }

        /// <summary>
        /// Null for an unknown loot id.
        /// </summary>
        public LootData GetLootData(string lootId)
        {
            return GetData<LootDataRoot>("loot").root.Find(l => l.id == lootId);
        }
        #endregion
    }
}
