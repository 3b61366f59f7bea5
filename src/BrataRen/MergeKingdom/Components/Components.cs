using System.Collections.Generic;
using Entitas;
using UnityEngine;
using BrataRen.MergeKingdom.Battle;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.States;

namespace BrataRen.MergeKingdom.Components
{
    /// <summary>
    /// Cloud tile covering a cell of a castle-level zone.
    /// </summary>
    public class CloudComponent : IComponent
    {
        public int castleLevel;
        public int row;
        public int col;
        public bool isVisible;
        public Cell coveredCell;
    }

    /// <summary>
    /// Bag holding an amount of soft currency.
    /// </summary>
    public class CoinBagComponent : IComponent
    {
        public double heldAmount;
    }

    /// <summary>
    /// Pending duplicate purchase (object id, gem price; -1 once paid).
    /// </summary>
    public class DupeComponent : IComponent
    {
        public string dupedObjectId;
        public int dupePrice;
    }

    /// <summary>
    /// Land expansion piece.
    /// </summary>
    public class ExpansionPieceComponent : IComponent
    {
    }

    /// <summary>
    /// Floating (collectable) entity with speed and lifetime.
    /// </summary>
    public class FloatingComponent : IComponent
    {
        public float moveSpeed;
        public float lifeTime;
        public bool canTap;
    }

    /// <summary>
    /// Object footprint and overriding entity.
    /// </summary>
    public class FootprintComponent : IComponent
    {
        public FootprintDataVO footprint;
        public Entity currOverride;
    }

    /// <summary>
    /// Identity of a game object (id, type, level, unique id, merge/drag/save flags).
    /// </summary>
    public class GameObjectComponent : IComponent
    {
        public string id;
        public bool isMergeable;
        public bool canDrag;
        public long uniqueId;
        public int level;
        public GameObjectType type;
        public bool excludeFromSave;
    }

    /// <summary>
    /// Gear item id.
    /// </summary>
    public class GearComponent : IComponent
    {
        public string id;
    }

    /// <summary>
    /// Cell the entity stands on.
    /// </summary>
    public class GridComponent : IComponent
    {
        public Cell cell;
    }

    /// <summary>
    /// Harvestable resource (time, charges, max workers).
    /// </summary>
    public class HarvestableComponent : IComponent
    {
        public float harvestTime;
        public int maxWorkingHarvester;
        public int harvestCharges;
    }

    /// <summary>
    /// Worker harvesting for a hut.
    /// </summary>
    public class HarvesterComponent : IComponent
    {
        public string homeObjectId;
        public long hutUniqueId;
        public Entity target;
        public float idleTime;
        public float moveSpeed;
        public float harvestSpeed;
        public float harvestRemainingTime;
    }

    /// <summary>
    /// Battle hero controller.
    /// </summary>
    public class HeroControllerComponent : IComponent
    {
        public HeroController heroController;
    }

    /// <summary>
    /// Hero experience, promotion and star level.
    /// </summary>
    public class HeroLevelComponent : IComponent
    {
        public float experience;
        public int promotionLevel;
        public int starLevel;
        public int nextLevelCap;
    }

    /// <summary>
    /// Pedestal charging towards a contained hero object.
    /// </summary>
    public class HeroPedestalComponent : IComponent
    {
        public string containedObject;
        public int currentCharges;
        public int targetCharges;
    }

    /// <summary>
    /// Hut producing harvesters.
    /// </summary>
    public class HutComponent : IComponent
    {
        public int workActionCapIncrease;
        public string harvestersId;
    }

    /// <summary>
    /// Knight walking to a target (moveSpeed used by Entity.TweenToTarget).
    /// </summary>
    public class KnightComponent : IComponent
    {
        public string homeObjectId;
        public long hutUniqueId;
        public Entity target;
        public float moveSpeed;
    }

    /// <summary>
    /// List of loot object ids inside a chest.
    /// </summary>
    public class LootContainer : IComponent
    {
        public List<string> loot;
    }

    /// <summary>
    /// Mission state and progress.
    /// </summary>
    public class MissionComponent : IComponent
    {
        public string id;
        public MissionState currentState;
        public MissionType missionType;
        public float cooldownTime;
        public int currentGoalCount;
        public float progressDuration;
    }

    /// <summary>
    /// Container of objects (count drives the container prefab state).
    /// </summary>
    public class ObjectContainerComponent : IComponent
    {
        public string containedObjectId;
        public int maxSize;
        public int currObjectCount;
    }

    /// <summary>
    /// Walk target cell and world position.
    /// </summary>
    public class PathFinderComponent : IComponent
    {
        public Cell targetCell;
        public Vector3 targetPos;
    }

    /// <summary>
    /// Phoenix spirit flying to heal a dead cell.
    /// </summary>
    public class PhoenixComponent : IComponent
    {
        public float moveSpeed;
        public float healingPower;
        public float leftoverHealingPower;
        public Cell healingCell;
    }

    /// <summary>
    /// Entity taking part in a quest.
    /// </summary>
    public class QuestActor : IComponent
    {
        public Entity currQuestEntity;
    }

    /// <summary>
    /// Quest building state.
    /// </summary>
    public class QuestComponent : IComponent
    {
        public QuestState questState;
        public string currQuestId;
        public float totalTime;
        public float remainingTime;
        public Entity owner;
        public float coolDownTime;
        public List<long> currActors;
    }

    /// <summary>
    /// Recipe ingredients and cooldown.
    /// </summary>
    public class RecipeComponent : IComponent
    {
        public List<Ingredient> ingredients;
        public RecipeState currentState;
        public float cooldown;
    }

    /// <summary>
    /// Region (multiplayer) member info.
    /// </summary>
    public class RegionMemberComponent : IComponent
    {
        public string id;
        public string name;
        public bool online;
        public int trophiesReward;
        public float protectionTime;
        public bool isOwner;
        public int slot;
        public int leaderboardRank;
    }

    /// <summary>
    /// Show the speed-up HUD for an unselected entity.
    /// </summary>
    public class ShowUnselectSpeedUpHUD : IComponent
    {
    }

    /// <summary>
    /// State machine of the entity.
    /// </summary>
    public class StateComponent : IComponent
    {
        public StateMachine stateMachine;
    }

    /// <summary>
    /// Sequence of action ids run on successive taps.
    /// </summary>
    public class TapSequenceActionComponent : IComponent
    {
        public string[] actions;
        public int index;
    }

    /// <summary>
    /// Countdown action (targetTime / initTime drive the dupe timer).
    /// </summary>
    public class TimedActionComponent : IComponent
    {
        public bool enabled;
        public float targetTime;
        public float initTime;
        public int loops;
    }

    /// <summary>
    /// Unity view GameObject and its sprite renderers.
    /// </summary>
    public class ViewComponent : IComponent
    {
        public UnityEngine.GameObject view;
        public List<SpriteRenderer> renderers;
    }

    /// <summary>
    /// One equipped gear of a hero, by slot type.
    /// </summary>
    public class GearSlot
    {
        public GearType type;
        public string gearId;
    }

    public enum MissionState
    {
        ACTIVE,
        COMPLETED
    }

    public class Ingredient
    {
    }

    public enum RecipeState
    {
    }
}
