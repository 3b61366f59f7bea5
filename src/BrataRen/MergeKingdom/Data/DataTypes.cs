using System.Collections.Generic;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// A rank of the trophy ladder (data/ranks): held from minTrophies on.
    /// </summary>
    public class RankData
    {
        public string rankId;
        public int index;
        public int minTrophies;
        public bool cantDrop;
        public string rankIcon;
        public string rankSmallBadgePrefab;
        public string oneTimeRewardAction;
    }

    public class RankDataRoot
    {
        public List<RankData> root;
    }

    /// <summary>
    /// A gear item (data/gear_data) and the stats it adds to the hero that holds it.
    /// </summary>
    public class GearData
    {
        public string gearId;
        public GearType type;
        public string onEquipAudioClipId;
        public float attack;
        public float health;
    }

    public class GearDataRoot
    {
        public List<GearData> root;
    }

    /// <summary>
    /// Base stats of a hero type (data/hero_stats) at level 1, what each level adds, and the
    /// experience a level takes.
    /// </summary>
    public class HeroStatsData
    {
        public GameObjectType heroType;
        public float attack;
        public float health;
        public float attackPerLevel;
        public float healthPerLevel;
        public float experiencePerLevel;
    }

    public class HeroStatsDataRoot
    {
        public List<HeroStatsData> root;
    }

    /// <summary>
    /// A hero's stats at its level, promotion, stars and gear.
    /// </summary>
    public class HeroStats
    {
        public float attack;
        public float health;
    }

    /// <summary>
    /// The server's answer: the oldest client version it accepts.
    /// </summary>
    public class ServerVersion
    {
        public string version;
    }

    /// <summary>
    /// Names of the tutorial events the game sends (data/tutorial_events).
    /// </summary>
    public class TutorialEvents
    {
        public string unlockCloud;
        public string enterRegionMap;
    }

    /// <summary>
    /// A chain of the discovery journal: the objects it is made of, in order.
    /// </summary>
    public class DiscoveryChain
    {
        public string id;
        public List<string> elementsId;
    }

    public class DiscoveryChainRoot
    {
        public List<DiscoveryChain> root;
    }

    /// <summary>
    /// A mission (data/missions): reach goalCount events of its type for the experience reward.
    /// </summary>
    public class MissionData
    {
        public string id;
        public MissionType missionType;
        public int goalCount;
        public int rewardExperience;
    }

    public class MissionDataRoot
    {
        public List<MissionData> root;
    }
}
