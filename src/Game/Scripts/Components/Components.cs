using Entitas;
using UnityEngine;

namespace Game.Scripts.Components
{
    /// <summary>
    /// Knight fighting in a battle (home hut, target, speed).
    /// </summary>
    public class BattleKnightComponent : IComponent
    {
        public string homeObjectId;
        public long hutUniqueId;
        public Entity target;
        public float moveSpeed;
    }

    /// <summary>
    /// Cloud view needs refresh/removal (set when the remove animation starts).
    /// </summary>
    public class DirtyCloudComponent : IComponent
    {
    }

    /// <summary>
    /// Object view needs to be rebuilt (set before a container prefab swap).
    /// </summary>
    public class DirtyObjectComponent : IComponent
    {
    }

    /// <summary>
    /// A tween was started (set by Entity.MoveToPosition).
    /// </summary>
    public class DirtyTweenComponent : IComponent
    {
    }

    /// <summary>
    /// Entity is a dungeon boss.
    /// </summary>
    public class DungeonBossComponent : IComponent
    {
    }

    /// <summary>
    /// Entity is the dungeon campaign object.
    /// </summary>
    public class DungeonCampaign : IComponent
    {
    }

    /// <summary>
    /// The entity's whole footprint has been healed.
    /// </summary>
    public class EntityIsHealedComponent : IComponent
    {
    }

    /// <summary>
    /// Entity is the hero quest building.
    /// </summary>
    public class HeroQuestBuildingComponent : IComponent
    {
    }

    /// <summary>
    /// Logical world position kept in step with the view transform by Entity.SetPosition.
    /// </summary>
    public class PositionComponent : IComponent
    {
        public Vector3 position;
    }

    /// <summary>
    /// Entity is a timed chest.
    /// </summary>
    public class TimedChestComponent : IComponent
    {
    }
}
