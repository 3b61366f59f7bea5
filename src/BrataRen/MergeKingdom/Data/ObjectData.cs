using System.Collections.Generic;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// How an object appears: on the ground, or as a phoenix spirit.
    /// </summary>
    public enum SpawnType
    {
        ONGROUND,
        PHOENIX
    }

    /// <summary>
    /// One prefab state of a container object: from s contained objects on, prefab p.
    /// </summary>
    public class ContainerState
    {
        public int s;
        public string p;
    }

    /// <summary>
    /// Static definition of a game object (data/object_data).
    /// </summary>
    public class ObjectDataVO
    {
        public string id;
        public string displayName;
        public string imagePath;
        /// <summary>
        /// Resources path of the object's view prefab.
        /// </summary>
        public string prefabPath;
        public GameObjectType objectType;
        public SpawnType spawnType;
        public int level;
        public bool isMergeable;
        public bool canDrag;
        /// <summary>
        /// Cells the object covers; none means the anchor cell alone.
        /// </summary>
        public FootprintDataVO footprint;
        public int goldValue;
        public int HCunlockCost;
        /// <summary>
        /// Gems per minute left to speed the object's timer up.
        /// </summary>
        public float hcPerMinuteCost;
        /// <summary>
        /// Soft currency a treasury adds to the player's capacity.
        /// </summary>
        public double goldCapacity;
        /// <summary>
        /// For a hero hut: the object id of the hero that lives in it.
        /// </summary>
        public string harvestersId;
        /// <summary>
        /// For a hero pedestal: the hero object it charges towards, and the charges that takes.
        /// </summary>
        public string pedestalObject;
        public int pedestalCharges;
        /// <summary>
        /// For a container: the object it holds, and how many fit.
        /// </summary>
        public string containedObjectId;
        public int containerSize;
        public bool requestSellConfirmation;
        public bool isDiscoverable;
        public List<ContainerState> containerStates;
        public float landHealingPower;
        public float moveSpeed;
        public string actionOnHeal;
        public string actionOnTap;
        public string actionOnDiscovery;
    }

    /// <summary>
    /// Root of the object_data blob.
    /// </summary>
    public class ObjectDataRoot
    {
        public List<ObjectDataVO> root;
    }

    /// <summary>
    /// Kind of action run by ActionController.
    /// </summary>
    public enum ActionType
    {
        SPAWN,
        COLLECT_SC_OVERFLOW,
        PURCHASE_SHOP_ITEM,
        /// <summary>
        /// The trigger, a spirit, heals the dead land nearest to the trigger cell.
        /// </summary>
        HEAL
    }

    /// <summary>
    /// A game action, from data/actions by id or built in code: resultCount of resultId, with
    /// the effect resultFX, optionally destroying the entity that triggered it.
    /// </summary>
    public class ActionData
    {
        public string id;
        public ActionType type;
        public string resultId;
        public int resultCount;
        public string resultFX;
        public bool destroyTrigger;
    }

    /// <summary>
    /// Root of the actions blob.
    /// </summary>
    public class ActionDataRoot
    {
        public List<ActionData> root;
    }
}
