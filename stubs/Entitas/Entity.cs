// Replaces the Entitas library (0.31 API): entity with indexed components, only what the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Entitas
{
    public interface IComponent
    {
    }

    public class EntitasException : Exception
    {
        public EntitasException(string message) : base(message)
        {
        }
    }

    public partial class Entity
    {
        readonly Pool _pool;
        readonly IComponent[] _components;
        readonly HashSet<object> _owners = new HashSet<object>();
        readonly int _creationIndex;
        bool _isEnabled = true;

        internal Entity(Pool pool, int totalComponents, int creationIndex)
        {
            _pool = pool;
            _components = new IComponent[totalComponents];
            _creationIndex = creationIndex;
        }

        public int creationIndex { get { return _creationIndex; } }

        public Entity AddComponent(int index, IComponent component)
        {
            ensureEnabled("add");
            if (HasComponent(index))
            {
                throw new EntitasException("Cannot add component " + component.GetType().Name + " to " + this + ": it already exists.");
            }
            _components[index] = component;
            _pool.OnComponentAddedOrRemoved(this, index, component);
            return this;
        }

        public Entity RemoveComponent(int index)
        {
            ensureEnabled("remove");
            if (!HasComponent(index))
            {
                throw new EntitasException("Cannot remove component " + index + " from " + this + ": it does not exist.");
            }
            var previous = _components[index];
            _components[index] = null;
            _pool.OnComponentAddedOrRemoved(this, index, previous);
            return this;
        }

        public Entity ReplaceComponent(int index, IComponent component)
        {
            ensureEnabled("replace");
            if (!HasComponent(index))
            {
                return component != null ? AddComponent(index, component) : this;
            }
            if (component == null)
            {
                return RemoveComponent(index);
            }
            var previous = _components[index];
            _components[index] = component;
            _pool.OnComponentReplaced(this, index, previous, component);
            return this;
        }

        public IComponent GetComponent(int index)
        {
            if (!HasComponent(index))
            {
                throw new EntitasException("Cannot get component " + index + " from " + this + ": it does not exist.");
            }
            return _components[index];
        }

        public bool HasComponent(int index)
        {
            return _components[index] != null;
        }

        public bool HasComponents(int[] indices)
        {
            return indices.All(HasComponent);
        }

        public bool HasAnyComponent(int[] indices)
        {
            return indices.Any(HasComponent);
        }

        /// <summary>
        /// The index is ignored and every call makes a new instance. Entitas first pops a reused
        /// component from the pool kept for that index, and only makes a new one when that pool is
        /// empty.
        /// </summary>
        public T CreateComponent<T>(int index) where T : IComponent, new()
        {
            return new T();
        }

        public void RemoveAllComponents()
        {
            for (int i = 0; i < _components.Length; i++)
            {
                if (_components[i] != null)
                {
                    RemoveComponent(i);
                }
            }
        }

        public Entity Retain(object owner)
        {
            if (!_owners.Add(owner))
            {
                throw new EntitasException(this + " is already retained by " + owner + ".");
            }
            return this;
        }

        public void Release(object owner)
        {
            if (!_owners.Remove(owner))
            {
                throw new EntitasException(this + " is not retained by " + owner + ".");
            }
        }

        // Internal in Entitas; the scripts call it, so it is public here. Removes every component
        // (in index order, with group events) and disables the entity; it stays in the pool until Reset.
        public void destroy()
        {
            RemoveAllComponents();
            _isEnabled = false;
        }

        internal void DestroySilently()
        {
            Array.Clear(_components, 0, _components.Length);
            _isEnabled = false;
        }

        void ensureEnabled(string action)
        {
            if (!_isEnabled)
            {
                throw new EntitasException("Cannot " + action + " a component of " + this + ": the entity is destroyed.");
            }
        }

        public override string ToString()
        {
            return "Entity_" + _creationIndex + "(" + string.Join(", ", _components.Where(c => c != null).Select(c => c.GetType().Name)) + ")";
        }
    }
}
