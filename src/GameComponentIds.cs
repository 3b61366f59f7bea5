/*
 * Numbers the 44 component kinds of the Game pool and lists their display names and CLR types at
 * the same positions. Pools.CreateGamePool passes all three to the Pool, and each GameMatcher
 * property uses one constant as its index. A constant's value is its array slot, so the constants
 * and both arrays must stay in the same order. TotalComponents must equal the length of each
 * array.
 */
using Game.Scripts.Components;
using BrataRen.MergeKingdom.Components;
using BrataRen.MergeKingdom.Controllers;

public static class GameComponentIds {

    /// <summary>
    /// Constants run from 0 to 43 with no gaps; the first entry of each array belongs to index 0.
    /// </summary>
    public const int BattleKnight = 0;
    public const int Cloud = 1;
    public const int CoinBag = 2;
    public const int DirtyCloud = 3;
    public const int DirtyObject = 4;
    public const int DirtyTween = 5;
    public const int DungeonBoss = 6;
    public const int DungeonCampaign = 7;
    public const int Dupe = 8;
    public const int EntityIsHealed = 9;
    public const int ExpansionPiece = 10;
    public const int ExpeditionItem = 11;
    public const int ExperienceValueItem = 12;
    public const int Floating = 13;
    public const int Footprint = 14;
    /// <summary>
    /// GameObject = 15, so componentNames[15] is "GameObject" and componentTypes[15] is
    /// GameObjectComponent. Changing a constant without moving both array entries would pair that
    /// index with another component's name and type.
    /// </summary>
    public const int GameObject = 15;
    public const int Gear = 16;
    public const int GearHolder = 17;
    public const int Grid = 18;
    public const int Harvestable = 19;
    public const int Harvester = 20;
    public const int HeroController = 21;
    public const int HeroLevel = 22;
    public const int HeroPedestal = 23;
    public const int HeroQuestBuilding = 24;
    public const int Hut = 25;
    public const int Knight = 26;
    public const int LootContainer = 27;
    public const int Mission = 28;
    public const int ObjectContainer = 29;
    public const int PathFinder = 30;
    public const int Phoenix = 31;
    public const int Position = 32;
    public const int QuestActor = 33;
    /// <summary>
    /// Quest (34) comes after QuestActor (33); the order of these constants, not sorting, decides
    /// each slot.
    /// </summary>
    public const int Quest = 34;
    public const int Recipe = 35;
    public const int RegionMember = 36;
    public const int ShowUnselectSpeedUpHUD = 37;
    /// <summary>
    /// State = 38 pairs with StateComponent, the 39th entry of componentTypes.
    /// </summary>
    public const int State = 38;
    public const int TapSequenceAction = 39;
    public const int TimedAction = 40;
    public const int TimedChest = 41;
    public const int Tween = 42;
    /// <summary>
    /// View has the highest index, 43, which is one less than TotalComponents.
    /// </summary>
    public const int View = 43;

    /// <summary>
    /// The count of component kinds, 44. CreatePool receives it as the pool's component total, so
    /// it must be one more than the highest index.
    /// </summary>
    public const int TotalComponents = 44;

    /// <summary>
    /// Indexed by the constants above; each string repeats its constant's name, for example
    /// componentNames[Cloud] is "Cloud".
    /// </summary>
    public static readonly string[] componentNames = {
        "BattleKnight",
        "Cloud",
        "CoinBag",
        "DirtyCloud",
        "DirtyObject",
        "DirtyTween",
        "DungeonBoss",
        "DungeonCampaign",
        "Dupe",
        "EntityIsHealed",
        "ExpansionPiece",
        "ExpeditionItem",
        "ExperienceValueItem",
        "Floating",
        "Footprint",
        "GameObject",
        "Gear",
        "GearHolder",
        "Grid",
        "Harvestable",
        "Harvester",
        "HeroController",
        "HeroLevel",
        "HeroPedestal",
        "HeroQuestBuilding",
        "Hut",
        "Knight",
        "LootContainer",
        "Mission",
        "ObjectContainer",
        "PathFinder",
        "Phoenix",
        "Position",
        "QuestActor",
        "Quest",
        "Recipe",
        "RegionMember",
        "ShowUnselectSpeedUpHUD",
        "State",
        "TapSequenceAction",
        "TimedAction",
        "TimedChest",
        "Tween",
        "View"
    };

    /// <summary>
    /// Same order as componentNames. Each entry names its type exactly as declared, and some types
    /// have no Component suffix: index 7 is DungeonCampaign and index 27 is LootContainer. The
    /// types come from the Game.Scripts.Components namespace and the MergeKingdom Components and
    /// Controllers namespaces.
    /// </summary>
    public static readonly System.Type[] componentTypes = {
        typeof(Game.Scripts.Components.BattleKnightComponent),
        typeof(BrataRen.MergeKingdom.Components.CloudComponent),
        typeof(BrataRen.MergeKingdom.Components.CoinBagComponent),
        typeof(Game.Scripts.Components.DirtyCloudComponent),
        typeof(Game.Scripts.Components.DirtyObjectComponent),
        typeof(Game.Scripts.Components.DirtyTweenComponent),
        typeof(Game.Scripts.Components.DungeonBossComponent),
        typeof(Game.Scripts.Components.DungeonCampaign),
        typeof(BrataRen.MergeKingdom.Components.DupeComponent),
        typeof(Game.Scripts.Components.EntityIsHealedComponent),
        typeof(BrataRen.MergeKingdom.Components.ExpansionPieceComponent),
        typeof(BrataRen.MergeKingdom.Controllers.ExpeditionItemComponent),
        typeof(BrataRen.MergeKingdom.Controllers.ExperienceValueItemComponent),
        typeof(BrataRen.MergeKingdom.Components.FloatingComponent),
        typeof(BrataRen.MergeKingdom.Components.FootprintComponent),
        typeof(BrataRen.MergeKingdom.Components.GameObjectComponent),
        typeof(BrataRen.MergeKingdom.Components.GearComponent),
        typeof(BrataRen.MergeKingdom.Components.GearHolderComponent),
        typeof(BrataRen.MergeKingdom.Components.GridComponent),
        typeof(BrataRen.MergeKingdom.Components.HarvestableComponent),
        typeof(BrataRen.MergeKingdom.Components.HarvesterComponent),
        typeof(BrataRen.MergeKingdom.Components.HeroControllerComponent),
        typeof(BrataRen.MergeKingdom.Components.HeroLevelComponent),
        typeof(BrataRen.MergeKingdom.Components.HeroPedestalComponent),
        typeof(Game.Scripts.Components.HeroQuestBuildingComponent),
        typeof(BrataRen.MergeKingdom.Components.HutComponent),
        typeof(BrataRen.MergeKingdom.Components.KnightComponent),
        typeof(BrataRen.MergeKingdom.Components.LootContainer),
        typeof(BrataRen.MergeKingdom.Components.MissionComponent),
        typeof(BrataRen.MergeKingdom.Components.ObjectContainerComponent),
        typeof(BrataRen.MergeKingdom.Components.PathFinderComponent),
        typeof(BrataRen.MergeKingdom.Components.PhoenixComponent),
        typeof(Game.Scripts.Components.PositionComponent),
        typeof(BrataRen.MergeKingdom.Components.QuestActor),
        typeof(BrataRen.MergeKingdom.Components.QuestComponent),
        typeof(BrataRen.MergeKingdom.Components.RecipeComponent),
        typeof(BrataRen.MergeKingdom.Components.RegionMemberComponent),
        typeof(BrataRen.MergeKingdom.Components.ShowUnselectSpeedUpHUD),
        typeof(BrataRen.MergeKingdom.Components.StateComponent),
        typeof(BrataRen.MergeKingdom.Components.TapSequenceActionComponent),
        typeof(BrataRen.MergeKingdom.Components.TimedActionComponent),
        typeof(Game.Scripts.Components.TimedChestComponent),
        typeof(BrataRen.MergeKingdom.Components.TweenComponent),
        typeof(BrataRen.MergeKingdom.Components.ViewComponent)
    };

}
