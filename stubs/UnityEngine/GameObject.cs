// Stand-in for the Unity engine (UnityEngine.GameObject, Component, Behaviour): plain, only what the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components live in one list whose first entry is always the Transform, and active state is
    /// worked out by walking up the parents; adding a Transform type replaces that first entry
    /// instead of adding a second one.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;

        public GameObject(string name) : this(name, typeof(Transform))
        {
            StandIn.roots.Add(this);
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            Attach((Component)Activator.CreateInstance(transformType, true));
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return ActiveChain && !Root.asset; } }

        internal bool ActiveChain
        {
            get { return active && (transform.parentT is null || transform.parentT.gameObject.ActiveChain); }
        }

        internal GameObject Root
        {
            get { return transform.parentT is null ? this : transform.parentT.gameObject.Root; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (!value && GetComponent<Rigidbody2D>() is Rigidbody2D body)
            {
                // A deactivated body leaves the simulation and comes back at rest.
                body.velocity = Vector2.zero;
            }
            StandIn.ActivityChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            StandIn.Track(c);
        }

        public T AddComponent<T>() where T : Component
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
            {
                var t = (Transform)Activator.CreateInstance(typeof(T), true);
                t.go = this;
                t.TakeOver(transform);
                components[0] = t;
                return (T)(Component)t;
            }
            var c = (Component)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (activeInHierarchy && c is MonoBehaviour mb)
            {
                StandIn.Awake(mb);
            }
            return (T)c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain)
            {
                return;
            }
            foreach (var c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Collect(list, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            // This walks every ancestor whatever its active state, while Unity's parameterless
            // GetComponentInParent skips inactive game objects.
            for (var t = transform; !(t is null); t = t.parentT)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }
}
