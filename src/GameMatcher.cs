/// <summary>
/// Gives each of the 44 Game-pool component indices a matcher that selects entities having that one
/// component. On first read, each property calls Matcher.AllOf with its index from GameComponentIds
/// and casts the result to Matcher so it can attach GameComponentIds.componentNames. The property
/// then stores the matcher in its static field and returns that same instance on every later read.
/// Nothing is built until a property is read, and the stored matchers are shared by all callers, so
/// a change a caller makes to a returned matcher is seen everywhere. Each component id has one
/// field and property pair here.
/// </summary>
public class GameMatcher {

    /// <summary>
    /// Null until BattleKnight is first read; afterwards it holds the matcher that every later read
    /// returns.
    /// </summary>
    static Entitas.IMatcher _matcherBattleKnight;

    public static Entitas.IMatcher BattleKnight {
        get {
            if (_matcherBattleKnight == null) {
                // AllOf with the single index 0 selects entities holding BattleKnight. The cast is
                // needed because componentNames is set on Matcher, not on IMatcher.
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.BattleKnight);
                // Gives the matcher the Game name table, in which slot 0 is "BattleKnight".
                matcher.componentNames = GameComponentIds.componentNames;
                // The field is assigned only after the names are attached, so the stored matcher
                // carries them.
                _matcherBattleKnight = matcher;
            }

            // Returns the stored instance, so two reads of BattleKnight give the same object.
            return _matcherBattleKnight;
        }
    }

    static Entitas.IMatcher _matcherCloud;

    /// <summary>
    /// Index 1 selects CloudComponent from the MergeKingdom Components namespace.
    /// </summary>
    public static Entitas.IMatcher Cloud {
        get {
            if (_matcherCloud == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Cloud);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherCloud = matcher;
            }

            return _matcherCloud;
        }
    }

    static Entitas.IMatcher _matcherCoinBag;

    /// <summary>
    /// Index 2 selects CoinBagComponent.
    /// </summary>
    public static Entitas.IMatcher CoinBag {
        get {
            if (_matcherCoinBag == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.CoinBag);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherCoinBag = matcher;
            }

            return _matcherCoinBag;
        }
    }

    static Entitas.IMatcher _matcherDirtyCloud;

    /// <summary>
    /// Index 3 selects DirtyCloudComponent, one of the types declared in Game.Scripts.Components.
    /// </summary>
    public static Entitas.IMatcher DirtyCloud {
        get {
            if (_matcherDirtyCloud == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.DirtyCloud);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherDirtyCloud = matcher;
            }

            return _matcherDirtyCloud;
        }
    }

    static Entitas.IMatcher _matcherDirtyObject;

    /// <summary>
    /// Built once from index 4; repeated reads cost only the null check on _matcherDirtyObject.
    /// </summary>
    public static Entitas.IMatcher DirtyObject {
        get {
            if (_matcherDirtyObject == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.DirtyObject);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherDirtyObject = matcher;
            }

            return _matcherDirtyObject;
        }
    }

    static Entitas.IMatcher _matcherDirtyTween;

    /// <summary>
    /// Uses index 5, so it selects a different component from the Tween matcher, which uses index
    /// 42.
    /// </summary>
    public static Entitas.IMatcher DirtyTween {
        get {
            if (_matcherDirtyTween == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.DirtyTween);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherDirtyTween = matcher;
            }

            return _matcherDirtyTween;
        }
    }

    static Entitas.IMatcher _matcherDungeonBoss;

    /// <summary>
    /// Index 6 selects DungeonBossComponent, and the attached name table reads "DungeonBoss" at
    /// slot 6.
    /// </summary>
    public static Entitas.IMatcher DungeonBoss {
        get {
            if (_matcherDungeonBoss == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.DungeonBoss);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherDungeonBoss = matcher;
            }

            return _matcherDungeonBoss;
        }
    }

    static Entitas.IMatcher _matcherDungeonCampaign;

    /// <summary>
    /// Index 7 maps to the type DungeonCampaign itself, which has no Component suffix in
    /// componentTypes.
    /// </summary>
    public static Entitas.IMatcher DungeonCampaign {
        get {
            if (_matcherDungeonCampaign == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.DungeonCampaign);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherDungeonCampaign = matcher;
            }

            return _matcherDungeonCampaign;
        }
    }

    static Entitas.IMatcher _matcherDupe;

    /// <summary>
    /// Index 8. Like every property here it tests for one component only, so any combination of
    /// components needs a separately built matcher.
    /// </summary>
    public static Entitas.IMatcher Dupe {
        get {
            if (_matcherDupe == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Dupe);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherDupe = matcher;
            }

            return _matcherDupe;
        }
    }

    static Entitas.IMatcher _matcherEntityIsHealed;

    /// <summary>
    /// Index 9 selects EntityIsHealedComponent; every read after the first returns the stored
    /// instance.
    /// </summary>
    public static Entitas.IMatcher EntityIsHealed {
        get {
            if (_matcherEntityIsHealed == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.EntityIsHealed);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherEntityIsHealed = matcher;
            }

            return _matcherEntityIsHealed;
        }
    }

    static Entitas.IMatcher _matcherExpansionPiece;

    /// <summary>
    /// Index 10 selects ExpansionPieceComponent.
    /// </summary>
    public static Entitas.IMatcher ExpansionPiece {
        get {
            if (_matcherExpansionPiece == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.ExpansionPiece);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherExpansionPiece = matcher;
            }

            return _matcherExpansionPiece;
        }
    }

    static Entitas.IMatcher _matcherExpeditionItem;

    /// <summary>
    /// Index 11; its component type is declared under the MergeKingdom Controllers namespace, not
    /// Components.
    /// </summary>
    public static Entitas.IMatcher ExpeditionItem {
        get {
            if (_matcherExpeditionItem == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.ExpeditionItem);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherExpeditionItem = matcher;
            }

            return _matcherExpeditionItem;
        }
    }

    static Entitas.IMatcher _matcherExperienceValueItem;

    /// <summary>
    /// Index 12, the other component type taken from the Controllers namespace.
    /// </summary>
    public static Entitas.IMatcher ExperienceValueItem {
        get {
            if (_matcherExperienceValueItem == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.ExperienceValueItem);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherExperienceValueItem = matcher;
            }

            return _matcherExperienceValueItem;
        }
    }

    static Entitas.IMatcher _matcherFloating;

    /// <summary>
    /// Index 13 selects FloatingComponent.
    /// </summary>
    public static Entitas.IMatcher Floating {
        get {
            if (_matcherFloating == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Floating);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherFloating = matcher;
            }

            return _matcherFloating;
        }
    }

    static Entitas.IMatcher _matcherFootprint;

    /// <summary>
    /// Index 14 selects FootprintComponent; its field is assigned only after componentNames is set.
    /// </summary>
    public static Entitas.IMatcher Footprint {
        get {
            if (_matcherFootprint == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Footprint);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherFootprint = matcher;
            }

            return _matcherFootprint;
        }
    }

    static Entitas.IMatcher _matcherGameObject;

    /// <summary>
    /// Index 15 selects GameObjectComponent, the component that shares its name with this property.
    /// </summary>
    public static Entitas.IMatcher GameObject {
        get {
            if (_matcherGameObject == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.GameObject);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherGameObject = matcher;
            }

            return _matcherGameObject;
        }
    }

    static Entitas.IMatcher _matcherGear;

    /// <summary>
    /// Index 16. Gear and GearHolder (17) are separate components, so an entity holding only one of
    /// them matches only that matcher.
    /// </summary>
    public static Entitas.IMatcher Gear {
        get {
            if (_matcherGear == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Gear);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherGear = matcher;
            }

            return _matcherGear;
        }
    }

    static Entitas.IMatcher _matcherGearHolder;

    /// <summary>
    /// Index 17 selects GearHolderComponent.
    /// </summary>
    public static Entitas.IMatcher GearHolder {
        get {
            if (_matcherGearHolder == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.GearHolder);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherGearHolder = matcher;
            }

            return _matcherGearHolder;
        }
    }

    static Entitas.IMatcher _matcherGrid;

    /// <summary>
    /// Index 18 selects GridComponent.
    /// </summary>
    public static Entitas.IMatcher Grid {
        get {
            if (_matcherGrid == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Grid);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherGrid = matcher;
            }

            return _matcherGrid;
        }
    }

    static Entitas.IMatcher _matcherHarvestable;

    /// <summary>
    /// Index 19. Harvester at index 20 is a separate component, so the two matchers select
    /// different sets of entities.
    /// </summary>
    public static Entitas.IMatcher Harvestable {
        get {
            if (_matcherHarvestable == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Harvestable);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherHarvestable = matcher;
            }

            return _matcherHarvestable;
        }
    }

    static Entitas.IMatcher _matcherHarvester;

    /// <summary>
    /// Index 20 selects HarvesterComponent.
    /// </summary>
    public static Entitas.IMatcher Harvester {
        get {
            if (_matcherHarvester == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Harvester);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherHarvester = matcher;
            }

            return _matcherHarvester;
        }
    }

    static Entitas.IMatcher _matcherHeroController;

    /// <summary>
    /// Index 21 selects HeroControllerComponent.
    /// </summary>
    public static Entitas.IMatcher HeroController {
        get {
            if (_matcherHeroController == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.HeroController);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherHeroController = matcher;
            }

            return _matcherHeroController;
        }
    }

    static Entitas.IMatcher _matcherHeroLevel;

    /// <summary>
    /// Index 22 selects HeroLevelComponent.
    /// </summary>
    public static Entitas.IMatcher HeroLevel {
        get {
            if (_matcherHeroLevel == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.HeroLevel);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherHeroLevel = matcher;
            }

            return _matcherHeroLevel;
        }
    }

    static Entitas.IMatcher _matcherHeroPedestal;

    /// <summary>
    /// Index 23 selects HeroPedestalComponent.
    /// </summary>
    public static Entitas.IMatcher HeroPedestal {
        get {
            if (_matcherHeroPedestal == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.HeroPedestal);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherHeroPedestal = matcher;
            }

            return _matcherHeroPedestal;
        }
    }

    static Entitas.IMatcher _matcherHeroQuestBuilding;

    /// <summary>
    /// Index 24; the HeroQuestBuildingComponent type comes from Game.Scripts.Components.
    /// </summary>
    public static Entitas.IMatcher HeroQuestBuilding {
        get {
            if (_matcherHeroQuestBuilding == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.HeroQuestBuilding);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherHeroQuestBuilding = matcher;
            }

            return _matcherHeroQuestBuilding;
        }
    }

    static Entitas.IMatcher _matcherHut;

    /// <summary>
    /// Index 25 selects HutComponent.
    /// </summary>
    public static Entitas.IMatcher Hut {
        get {
            if (_matcherHut == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Hut);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherHut = matcher;
            }

            return _matcherHut;
        }
    }

    static Entitas.IMatcher _matcherKnight;

    /// <summary>
    /// Index 26. This is distinct from BattleKnight at index 0, so holding one component does not
    /// satisfy the other matcher.
    /// </summary>
    public static Entitas.IMatcher Knight {
        get {
            if (_matcherKnight == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Knight);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherKnight = matcher;
            }

            return _matcherKnight;
        }
    }

    static Entitas.IMatcher _matcherLootContainer;

    /// <summary>
    /// Index 27 maps to the LootContainer type, listed without a Component suffix.
    /// </summary>
    public static Entitas.IMatcher LootContainer {
        get {
            if (_matcherLootContainer == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.LootContainer);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherLootContainer = matcher;
            }

            return _matcherLootContainer;
        }
    }

    static Entitas.IMatcher _matcherMission;

    /// <summary>
    /// Index 28 selects MissionComponent.
    /// </summary>
    public static Entitas.IMatcher Mission {
        get {
            if (_matcherMission == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Mission);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherMission = matcher;
            }

            return _matcherMission;
        }
    }

    static Entitas.IMatcher _matcherObjectContainer;

    /// <summary>
    /// Index 29 selects ObjectContainerComponent, which is separate from LootContainer at index 27.
    /// </summary>
    public static Entitas.IMatcher ObjectContainer {
        get {
            if (_matcherObjectContainer == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.ObjectContainer);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherObjectContainer = matcher;
            }

            return _matcherObjectContainer;
        }
    }

    static Entitas.IMatcher _matcherPathFinder;

    /// <summary>
    /// Index 30 selects PathFinderComponent.
    /// </summary>
    public static Entitas.IMatcher PathFinder {
        get {
            if (_matcherPathFinder == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.PathFinder);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherPathFinder = matcher;
            }

            return _matcherPathFinder;
        }
    }

    static Entitas.IMatcher _matcherPhoenix;

    /// <summary>
    /// Index 31 selects PhoenixComponent.
    /// </summary>
    public static Entitas.IMatcher Phoenix {
        get {
            if (_matcherPhoenix == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Phoenix);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherPhoenix = matcher;
            }

            return _matcherPhoenix;
        }
    }

    static Entitas.IMatcher _matcherPosition;

    /// <summary>
    /// Index 32; the PositionComponent type is declared in Game.Scripts.Components.
    /// </summary>
    public static Entitas.IMatcher Position {
        get {
            if (_matcherPosition == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Position);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherPosition = matcher;
            }

            return _matcherPosition;
        }
    }

    static Entitas.IMatcher _matcherQuestActor;

    /// <summary>
    /// Index 33 maps to the QuestActor type itself.
    /// </summary>
    public static Entitas.IMatcher QuestActor {
        get {
            if (_matcherQuestActor == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.QuestActor);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherQuestActor = matcher;
            }

            return _matcherQuestActor;
        }
    }

    static Entitas.IMatcher _matcherQuest;

    /// <summary>
    /// Index 34 selects QuestComponent; the id order places it after QuestActor.
    /// </summary>
    public static Entitas.IMatcher Quest {
        get {
            if (_matcherQuest == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Quest);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherQuest = matcher;
            }

            return _matcherQuest;
        }
    }

    static Entitas.IMatcher _matcherRecipe;

    /// <summary>
    /// Index 35 selects RecipeComponent.
    /// </summary>
    public static Entitas.IMatcher Recipe {
        get {
            if (_matcherRecipe == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Recipe);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherRecipe = matcher;
            }

            return _matcherRecipe;
        }
    }

    static Entitas.IMatcher _matcherRegionMember;

    /// <summary>
    /// Index 36 selects RegionMemberComponent.
    /// </summary>
    public static Entitas.IMatcher RegionMember {
        get {
            if (_matcherRegionMember == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.RegionMember);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherRegionMember = matcher;
            }

            return _matcherRegionMember;
        }
    }

    static Entitas.IMatcher _matcherShowUnselectSpeedUpHUD;

    /// <summary>
    /// Index 37 maps to a type named ShowUnselectSpeedUpHUD, which has no Component suffix.
    /// </summary>
    public static Entitas.IMatcher ShowUnselectSpeedUpHUD {
        get {
            if (_matcherShowUnselectSpeedUpHUD == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.ShowUnselectSpeedUpHUD);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherShowUnselectSpeedUpHUD = matcher;
            }

            return _matcherShowUnselectSpeedUpHUD;
        }
    }

    static Entitas.IMatcher _matcherState;

    /// <summary>
    /// Index 38 selects StateComponent in the Game pool. It has no link to the States pool, which
    /// has zero component kinds.
    /// </summary>
    public static Entitas.IMatcher State {
        get {
            if (_matcherState == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.State);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherState = matcher;
            }

            return _matcherState;
        }
    }

    static Entitas.IMatcher _matcherTapSequenceAction;

    /// <summary>
    /// Index 39 selects TapSequenceActionComponent.
    /// </summary>
    public static Entitas.IMatcher TapSequenceAction {
        get {
            if (_matcherTapSequenceAction == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.TapSequenceAction);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherTapSequenceAction = matcher;
            }

            return _matcherTapSequenceAction;
        }
    }

    static Entitas.IMatcher _matcherTimedAction;

    /// <summary>
    /// Index 40 selects TimedActionComponent; TimedChest at index 41 is a separate component.
    /// </summary>
    public static Entitas.IMatcher TimedAction {
        get {
            if (_matcherTimedAction == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.TimedAction);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherTimedAction = matcher;
            }

            return _matcherTimedAction;
        }
    }

    static Entitas.IMatcher _matcherTimedChest;

    /// <summary>
    /// Index 41 selects TimedChestComponent from Game.Scripts.Components.
    /// </summary>
    public static Entitas.IMatcher TimedChest {
        get {
            if (_matcherTimedChest == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.TimedChest);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherTimedChest = matcher;
            }

            return _matcherTimedChest;
        }
    }

    static Entitas.IMatcher _matcherTween;

    /// <summary>
    /// Index 42 selects TweenComponent, which is distinct from DirtyTween at index 5.
    /// </summary>
    public static Entitas.IMatcher Tween {
        get {
            if (_matcherTween == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.Tween);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherTween = matcher;
            }

            return _matcherTween;
        }
    }

    static Entitas.IMatcher _matcherView;

    /// <summary>
    /// Index 43, the highest Game index, selects ViewComponent.
    /// </summary>
    public static Entitas.IMatcher View {
        get {
            if (_matcherView == null) {
                var matcher = (Entitas.Matcher)Entitas.Matcher.AllOf(GameComponentIds.View);
                matcher.componentNames = GameComponentIds.componentNames;
                _matcherView = matcher;
            }

            return _matcherView;
        }
    }
}
