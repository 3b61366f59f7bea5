using System.Collections.Generic;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// A battle reward (data/battle_rewards): objects shown one at a time with the action that
    /// grants each; weight is its chance against the others.
    /// </summary>
    public class BattleReward
    {
        public string id;
        public int weight;
        public List<string> displayObject;
        public List<string> rewardAction;
    }

    public class BattleRewardRoot
    {
        public List<BattleReward> root;
    }

    /// <summary>
    /// One hero of a battle team: its object id, progress and gear.
    /// </summary>
    public class RemoteCombatData
    {
        public string id;
        public List<string> equipmentIds;
        public float experience;
        public int promotionLevel;
        public int starLevel;
        public long uniqueId;
    }

    /// <summary>
    /// A level of the dungeon campaign (data/dungeon_levels): its enemy units and loot.
    /// </summary>
    public class DungeonCampaignData
    {
        public int level;
        public List<string> units;
        public string levelLootId;
        public string collectedLevelLootImage;
    }

    public class DungeonCampaignDataRoot
    {
        public List<DungeonCampaignData> root;
    }

    /// <summary>
    /// A loot table (data/loot): each item with its count.
    /// </summary>
    public class LootData
    {
        public string id;
        public List<string> item;
        public List<int> count;
    }

    public class LootDataRoot
    {
        public List<LootData> root;
    }

    /// <summary>
    /// The player's way through the dungeon campaign; loot that found no free cell waits in
    /// cachedLevelRewards.
    /// </summary>
    public class PlayerDungeonCampaignData
    {
        public int currentLevel = 1;
        public List<string> cachedLevelRewards = new List<string>();
    }
}
