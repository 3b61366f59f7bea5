// Stand-in for the Entitas library core (Pool, Group, Matcher, PoolMetaData, EntitasCache), the
// part that src/Entitas/Entity.cs and the game call. Not Entitas's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Entitas
{
    public interface IComponent
    {
    }

    public class PoolMetaData
    {
        public readonly string poolName;
        public readonly string[] componentNames;
        public readonly Type[] componentTypes;

        public PoolMetaData(string poolName, string[] componentNames, Type[] componentTypes)
        {
            this.poolName = poolName;
            this.componentNames = componentNames;
            this.componentTypes = componentTypes;
        }
    }

    /// <summary>
    /// Creates and destroys entities. Entities share one component pool per index; every group
    /// follows the entities through their component events.
    /// </summary>
    public class Pool
    {
        private readonly int _totalComponents;
        private readonly Stack<IComponent>[] _componentPools;
        private readonly PoolMetaData _metaData;
        private readonly HashSet<Entity> _entities = new HashSet<Entity>();
        private readonly Dictionary<IMatcher, Group> _groups = new Dictionary<IMatcher, Group>();
        private readonly List<Group>[] _groupsForIndex;
        private int _creationIndex;
        private Entity[] _entitiesCache;

        public Pool(int totalComponents, int startCreationIndex, PoolMetaData metaData)
        {
            _totalComponents = totalComponents;
            _creationIndex = startCreationIndex;
            _metaData = metaData;
            _componentPools = new Stack<IComponent>[totalComponents];
            _groupsForIndex = new List<Group>[totalComponents];
        }

        public Entity CreateEntity()
        {
            // Each call builds a new entity here, whereas the Entitas Pool first takes a destroyed
            // entity that no one retains any longer from its stack of reusable entities and only
            // builds a new one when that stack is empty.
            Entity entity = new Entity(_totalComponents, _componentPools, _metaData);
            entity._creationIndex = _creationIndex++;
            entity.Retain(this);
            _entities.Add(entity);
            _entitiesCache = null;
            entity.OnComponentAdded += UpdateGroups;
            entity.OnComponentRemoved += UpdateGroups;
            return entity;
        }

        /// <summary>Removes every component (the groups let the entity go) and disables it.</summary>
        public void DestroyEntity(Entity entity)
        {
            if (!_entities.Remove(entity))
            {
                throw new EntitasException("Could not destroy " + entity + "!", "The entity does not exist in this pool.");
            }
            _entitiesCache = null;
            entity.destroy();
            entity.Release(this);
            entity.removeAllOnEntityReleasedHandlers();
        }

        public Entity[] GetEntities()
        {
            if (_entitiesCache == null)
            {
                _entitiesCache = new Entity[_entities.Count];
                _entities.CopyTo(_entitiesCache);
            }
            return _entitiesCache;
        }

        public Entity[] GetEntities(IMatcher matcher)
        {
            return GetGroup(matcher).GetEntities();
        }

        public Group GetGroup(IMatcher matcher)
        {
            Group group;
            if (!_groups.TryGetValue(matcher, out group))
            {
                group = new Group(matcher);
                foreach (Entity entity in GetEntities())
                {
                    group.HandleEntity(entity);
                }
                _groups.Add(matcher, group);
                foreach (int index in matcher.indices)
                {
                    if (_groupsForIndex[index] == null)
                    {
                        _groupsForIndex[index] = new List<Group>();
                    }
                    _groupsForIndex[index].Add(group);
                }
            }
            return group;
        }

        private void UpdateGroups(Entity entity, int index, IComponent component)
        {
            List<Group> groups = _groupsForIndex[index];
            if (groups != null)
            {
                foreach (Group group in groups)
                {
                    group.HandleEntity(entity);
                }
            }
        }
    }

    /// <summary>The entities that match one matcher, kept current by the pool.</summary>
    public class Group
    {
        public readonly IMatcher matcher;
        private readonly HashSet<Entity> _entities = new HashSet<Entity>();
        private Entity[] _entitiesCache;

        public Group(IMatcher matcher)
        {
            this.matcher = matcher;
        }

        internal void HandleEntity(Entity entity)
        {
            bool changed = matcher.Matches(entity) ? _entities.Add(entity) : _entities.Remove(entity);
            if (changed)
            {
                _entitiesCache = null;
            }
        }

        public Entity[] GetEntities()
        {
            if (_entitiesCache == null)
            {
                _entitiesCache = new Entity[_entities.Count];
                _entities.CopyTo(_entitiesCache);
            }
            return _entitiesCache;
        }
    }

    public interface IMatcher
    {
        int[] indices { get; }
        bool Matches(Entity entity);
    }

    /// <summary>Matches the entities that hold all of its indices; equal index sets are equal matchers.</summary>
    public class Matcher : IMatcher
    {
        private readonly int[] _indices;

        public string[] componentNames { get; set; }

        private Matcher(IEnumerable<int> indices)
        {
            _indices = new SortedSet<int>(indices).ToArray();
        }

        public int[] indices
        {
            get { return _indices; }
        }

        public static IMatcher AllOf(params int[] indices)
        {
            return new Matcher(indices);
        }

        /// <summary>
        /// This stub merges every index of every matcher given, so a matcher with several indices
        /// simply adds them all, whereas Entitas throws a MatcherException when any matcher passed
        /// here holds other than exactly one index.
        /// </summary>
        public static IMatcher AllOf(params IMatcher[] matchers)
        {
            List<int> indices = new List<int>();
            foreach (IMatcher matcher in matchers)
            {
                indices.AddRange(matcher.indices);
            }
            return new Matcher(indices);
        }

        public bool Matches(Entity entity)
        {
            return entity.HasComponents(_indices);
        }

        public override bool Equals(object obj)
        {
            Matcher other = obj as Matcher;
            return other != null && _indices.SequenceEqual(other._indices);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (int index in _indices)
            {
                hash = hash * 31 + index;
            }
            return hash;
        }

        public override string ToString()
        {
            List<string> names = new List<string>();
            foreach (int index in _indices)
            {
                names.Add(componentNames != null ? componentNames[index] : index.ToString());
            }
            return "AllOf(" + string.Join(", ", names) + ")";
        }
    }

    /// <summary>Reusable lists, so that repeated rebuilds do not allocate.</summary>
    public static class EntitasCache
    {
        private static readonly Stack<List<IComponent>> componentLists = new Stack<List<IComponent>>();
        private static readonly Stack<List<int>> intLists = new Stack<List<int>>();

        public static List<IComponent> GetIComponentList()
        {
            return componentLists.Count > 0 ? componentLists.Pop() : new List<IComponent>();
        }

        public static void PushIComponentList(List<IComponent> list)
        {
            list.Clear();
            componentLists.Push(list);
        }

        public static List<int> GetIntList()
        {
            return intLists.Count > 0 ? intLists.Pop() : new List<int>();
        }

        public static void PushIntList(List<int> list)
        {
            list.Clear();
            intLists.Push(list);
        }
    }

    public static class EntityExtension
    {
        public const string COMPONENT_SUFFIX = "Component";

        public static string RemoveComponentSuffix(this string componentName)
        {
            return componentName.EndsWith(COMPONENT_SUFFIX)
                ? componentName.Substring(0, componentName.Length - COMPONENT_SUFFIX.Length)
                : componentName;
        }
    }
}
