// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): plain, only what the scripts call.
// World position = parent's world position + local position; scale and rotation are not composed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 euler;

        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return euler; }
            set { euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        public Vector3 eulerAngles
        {
            // Only sets the local angles, ignoring any parent rotation, and there is no getter;
            // Unity's eulerAngles is the world rotation and can be read.
            set { localEulerAngles = value; }
        }

        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT is null ? value : value - parentT.position; }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is object && p.destroyed)
            {
                p = null;
            }
            bool was = go.activeInHierarchy;
            var world = position;
            if (parentT is null)
            {
                StandIn.roots.Remove(go);
            }
            else
            {
                parentT.children.Remove(this);
            }
            parentT = p;
            if (p is null)
            {
                StandIn.roots.Add(go);
            }
            else
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            StandIn.ActivityChanged(go, was);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void TakeOver(Transform old)
        {
            parentT = old.parentT;
            if (parentT is object)
            {
                parentT.children[parentT.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (var c in children)
            {
                c.parentT = this;
            }
            localPosition = old.localPosition;
            localScale = old.localScale;
            euler = old.euler;
            old.destroyed = true;
        }

        static float Wrap(float a)
        {
            a %= 360f;
            return a < 0 ? a + 360f : a;
        }
    }

    public class RectTransform : Transform
    {
        [field: SerializeField] public Vector2 sizeDelta { get; set; }
    }
}
