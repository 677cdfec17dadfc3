// Replaces the Entitas library (0.31 API): pool of entities and cached groups, only what the scripts call.
using System.Collections.Generic;

namespace Entitas
{
    public partial class Pool
    {
        readonly int _totalComponents;
        readonly List<Entity> _entities = new List<Entity>();
        readonly Dictionary<IMatcher, Group> _groups = new Dictionary<IMatcher, Group>();
        readonly List<Group>[] _groupsForIndex;
        int _creationIndex;

        public Pool(int totalComponents)
        {
            _totalComponents = totalComponents;
            _groupsForIndex = new List<Group>[totalComponents];
            // A new game session in the same process starts with empty pools, as a fresh app launch would.
            UnityEngine.StandIn.Resetting += Reset;
        }

        public Entity CreateEntity()
        {
            // Always constructs a new entity, whereas Entitas takes a released entity from its
            // reusable stack when one is there.
            var entity = new Entity(this, _totalComponents, _creationIndex++);
            _entities.Add(entity);
            return entity;
        }

        public void DestroyEntity(Entity entity)
        {
            if (!_entities.Remove(entity))
            {
                throw new EntitasException("Cannot destroy " + entity + ": the pool does not contain it.");
            }
            entity.destroy();
        }

        public Group GetGroup(IMatcher matcher)
        {
            Group group;
            if (!_groups.TryGetValue(matcher, out group))
            {
                group = new Group(matcher);
                foreach (var entity in _entities)
                {
                    group.HandleEntitySilently(entity);
                }
                _groups.Add(matcher, group);
                foreach (var index in matcher.indices)
                {
                    (_groupsForIndex[index] ?? (_groupsForIndex[index] = new List<Group>())).Add(group);
                }
            }
            return group;
        }

        // Components are not pooled here, so there is nothing to clear.
        public void ClearComponentPools()
        {
        }

        // Drops every group with its handlers first, then destroys all entities without events.
        public void Reset()
        {
            foreach (var group in _groups.Values)
            {
                group.RemoveAllEventHandlers();
            }
            _groups.Clear();
            System.Array.Clear(_groupsForIndex, 0, _groupsForIndex.Length);
            foreach (var entity in _entities)
            {
                entity.DestroySilently();
            }
            _entities.Clear();
            _creationIndex = 0;
        }

        internal void OnComponentAddedOrRemoved(Entity entity, int index, IComponent component)
        {
            var groups = _groupsForIndex[index];
            if (groups != null)
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    groups[i].HandleEntity(entity, index, component);
                }
            }
        }

        internal void OnComponentReplaced(Entity entity, int index, IComponent previous, IComponent component)
        {
            var groups = _groupsForIndex[index];
            if (groups != null)
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    groups[i].UpdateEntity(entity, index, previous, component);
                }
            }
        }
    }

    public class Group
    {
        public delegate void GroupChanged(Group group, Entity entity, int index, IComponent component);
        public delegate void GroupUpdated(Group group, Entity entity, int index, IComponent previousComponent, IComponent newComponent);

        public event GroupChanged OnEntityAdded;
        public event GroupChanged OnEntityRemoved;
        public event GroupUpdated OnEntityUpdated;

        readonly IMatcher _matcher;
        readonly List<Entity> _entities = new List<Entity>();
        readonly HashSet<Entity> _members = new HashSet<Entity>();
        Entity[] _entitiesCache;

        public Group(IMatcher matcher)
        {
            _matcher = matcher;
        }

        public void HandleEntitySilently(Entity entity)
        {
            if (_matcher.Matches(entity))
            {
                add(entity);
            }
            else
            {
                remove(entity);
            }
        }

        public void HandleEntity(Entity entity, int index, IComponent component)
        {
            if (_matcher.Matches(entity))
            {
                if (add(entity) && OnEntityAdded != null)
                {
                    OnEntityAdded(this, entity, index, component);
                }
            }
            else if (remove(entity) && OnEntityRemoved != null)
            {
                OnEntityRemoved(this, entity, index, component);
            }
        }

        public void UpdateEntity(Entity entity, int index, IComponent previousComponent, IComponent newComponent)
        {
            if (_members.Contains(entity))
            {
                if (OnEntityRemoved != null)
                {
                    OnEntityRemoved(this, entity, index, previousComponent);
                }
                if (OnEntityAdded != null)
                {
                    OnEntityAdded(this, entity, index, newComponent);
                }
                if (OnEntityUpdated != null)
                {
                    OnEntityUpdated(this, entity, index, previousComponent, newComponent);
                }
            }
        }

        public void RemoveAllEventHandlers()
        {
            OnEntityAdded = null;
            OnEntityRemoved = null;
            OnEntityUpdated = null;
        }

        public Entity[] GetEntities()
        {
            return _entitiesCache ?? (_entitiesCache = _entities.ToArray());
        }

        public Entity GetSingleEntity()
        {
            if (_entities.Count > 1)
            {
                throw new EntitasException("Group with matcher " + _matcher + " has " + _entities.Count + " entities, expected one.");
            }
            return _entities.Count == 1 ? _entities[0] : null;
        }

        /// <summary>
        /// Joining a group here does not retain the entity, and leaving it does not release it. In
        /// Entitas, a group retains each entity it holds.
        /// </summary>
        bool add(Entity entity)
        {
            if (!_members.Add(entity))
            {
                return false;
            }
            _entities.Add(entity);
            _entitiesCache = null;
            return true;
        }

        bool remove(Entity entity)
        {
            if (!_members.Remove(entity))
            {
                return false;
            }
            _entities.Remove(entity);
            _entitiesCache = null;
            return true;
        }
    }
}
