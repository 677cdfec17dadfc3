// Replaces the Entitas library (0.31 API): systems, reactive systems and pool.CreateSystem<T>().
using System.Collections.Generic;

namespace Entitas
{
    public interface ISystem
    {
    }

    public interface IInitializeSystem : ISystem
    {
        void Initialize();
    }

    public interface IExecuteSystem : ISystem
    {
        void Execute();
    }

    public interface IReactiveExecuteSystem : ISystem
    {
        void Execute(List<Entity> entities);
    }

    public interface IReactiveSystem : IReactiveExecuteSystem
    {
        TriggerOnEvent trigger { get; }
    }

    public interface ISetPool
    {
        void SetPool(Pool pool);
    }

    // Collects the distinct entities its trigger group reports from creation on, and hands them to
    // the subsystem on the next Execute; changes made during that call are kept for the run after.
    public class ReactiveSystem : IExecuteSystem
    {
        readonly IReactiveSystem _subsystem;
        readonly HashSet<Entity> _collected = new HashSet<Entity>();

        public ReactiveSystem(Pool pool, IReactiveSystem subSystem)
        {
            _subsystem = subSystem;
            var trigger = subSystem.trigger;
            var group = pool.GetGroup(trigger.trigger);
            if (trigger.eventType != GroupEventType.OnEntityRemoved)
            {
                group.OnEntityAdded += collect;
            }
            if (trigger.eventType != GroupEventType.OnEntityAdded)
            {
                group.OnEntityRemoved += collect;
            }
        }

        public IReactiveSystem subsystem { get { return _subsystem; } }

        public void Execute()
        {
            if (_collected.Count != 0)
            {
                var entities = new List<Entity>(_collected);
                _collected.Clear();
                _subsystem.Execute(entities);
            }
        }

        public void Clear()
        {
            _collected.Clear();
        }

        /// <summary>
        /// The entity is only added to the set and is not retained. The Entitas group observer
        /// retains each collected entity until the collection is cleared.
        /// </summary>
        void collect(Group group, Entity entity, int index, IComponent component)
        {
            _collected.Add(entity);
        }
    }

    public class Systems : IInitializeSystem, IExecuteSystem
    {
        readonly List<IInitializeSystem> _initializeSystems = new List<IInitializeSystem>();
        readonly List<IExecuteSystem> _executeSystems = new List<IExecuteSystem>();

        public Systems Add(ISystem system)
        {
            var reactiveSystem = system as ReactiveSystem;
            var initializeSystem = (reactiveSystem != null ? reactiveSystem.subsystem : system) as IInitializeSystem;
            if (initializeSystem != null)
            {
                _initializeSystems.Add(initializeSystem);
            }
            var executeSystem = system as IExecuteSystem;
            if (executeSystem != null)
            {
                _executeSystems.Add(executeSystem);
            }
            return this;
        }

        public void Initialize()
        {
            foreach (var system in _initializeSystems)
            {
                system.Initialize();
            }
        }

        public void Execute()
        {
            foreach (var system in _executeSystems)
            {
                system.Execute();
            }
        }

        public void ClearReactiveSystems()
        {
            foreach (var system in _executeSystems)
            {
                var reactiveSystem = system as ReactiveSystem;
                if (reactiveSystem != null)
                {
                    reactiveSystem.Clear();
                }
                var nested = system as Systems;
                if (nested != null)
                {
                    nested.ClearReactiveSystems();
                }
            }
        }
    }

    public static class PoolExtension
    {
        public static ISystem CreateSystem<T>(this Pool pool) where T : ISystem, new()
        {
            return pool.CreateSystem(new T());
        }

        public static ISystem CreateSystem(this Pool pool, ISystem system)
        {
            var setPool = system as ISetPool;
            if (setPool != null)
            {
                setPool.SetPool(pool);
            }
            var reactiveSystem = system as IReactiveSystem;
            return reactiveSystem != null ? new ReactiveSystem(pool, reactiveSystem) : system;
        }
    }
}
