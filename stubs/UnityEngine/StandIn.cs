// Stand-in for the Unity engine: the driver that only the host and tests call (not Unity API), and the frame loop,
// life cycle (messages by reflection), Instantiate, deferred Destroy and coroutines behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> physics = new List<Component>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static bool booted, inFrame, inEndPhase;
        static int frame;
        static float fixedAccumulator;

        /// <summary>Raised once per frame after Update and coroutines, with Time.deltaTime.</summary>
        public static event Action<float> Ticked;
        public static event Action Resetting;

        /// <summary>Exceptions thrown by scripts' messages, coroutines and Ticked handlers (logged, then play goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static string PrefsPath
        {
            set { PlayerPrefs.path = value; PlayerPrefs.loaded = false; }
        }

        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go)
            {
                go.asset = true;
                go.active = true;
                roots.Remove(go);
            }
        }

        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        public static void MouseDown(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.pendingDown = true;
        }

        public static void MouseMove(Vector3 screenPoint) { Input.mousePosition = screenPoint; }

        public static void MouseUp(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.pendingUp = true;
        }

        public static void Pause() { Send(m => m.OnApplicationPause, true); }
        public static void Resume() { Send(m => m.OnApplicationPause, false); }

        public static void Quit()
        {
            Send(m => m.OnApplicationQuit);
            PlayerPrefs.Save();
        }

        public static void Frame(float seconds = 1f / 60f)
        {
            inFrame = true;
            frame++;
            Input.BeginFrame();
            Time.Advance(seconds);
            if (!booted)
            {
                booted = true;
                Send(m => m.OnApplicationPause, false);
            }
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Call(m => m.FixedUpdate);
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
            }
            RunStarts();
            Call(m => m.Update);
            ResumeCoroutines(false);
            inEndPhase = true;
            ResumeCoroutines(true);
            inEndPhase = false;
            if (Ticked != null)
            {
                foreach (Action<float> handler in Ticked.GetInvocationList())
                {
                    try { handler(Time.deltaTime); }
                    catch (Exception e) { Report(e); }
                }
            }
            while (destroyQueue.Count > 0)
            {
                var queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in queued)
                {
                    DestroyNow(o);
                }
            }
            Input.EndFrame();
            behaviours.RemoveAll(b => b.destroyed);
            physics.RemoveAll(c => c.destroyed);
            cameras.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            inFrame = false;
        }

        public static void Reset()
        {
            for (int i = 0; i < 10 && roots.Count > 0; i++)
            {
                foreach (var go in roots.ToArray())
                {
                    DestroyNow(go);
                }
            }
            foreach (var asset in assets.Values)
            {
                DestroyNow(asset);
            }
            roots.Clear();
            behaviours.Clear();
            physics.Clear();
            cameras.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            assets.Clear();
            Physics2D.touching.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Social.Active = null;
            RenderTexture.active = null;
            AndroidJavaObject.StandInCalls.Clear();
            booted = false;
            frame = 0;
            fixedAccumulator = 0;
            Resetting?.Invoke();
            Exceptions.Clear();
        }

        // ---- life cycle ----

        internal sealed class Messages
        {
            /// <summary>
            /// Only these messages are looked up and sent, so scripts never receive others that
            /// Unity sends, such as OnEnable, OnDisable and LateUpdate.
            /// </summary>
            internal MethodInfo Awake, Start, Update, FixedUpdate, OnDestroy, OnApplicationPause, OnApplicationQuit, OnCollisionEnter2D;
        }

        static Messages MessagesOf(Type type)
        {
            if (!messageCache.TryGetValue(type, out var m))
            {
                m = new Messages();
                foreach (var f in typeof(Messages).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    int args = f.Name == "OnApplicationPause" || f.Name == "OnCollisionEnter2D" ? 1 : 0;
                    f.SetValue(m, Find(type, f.Name, args) ?? (f.Name == "OnCollisionEnter2D" ? Find(type, f.Name, 0) : null));
                }
                messageCache[type] = m;
            }
            return m;
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length == args)
                    {
                        return mi;
                    }
                }
            }
            return null;
        }

        internal static object Invoke(MonoBehaviour b, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(b, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.Out.WriteLine(e);
        }

        internal static void Track(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.messages = MessagesOf(mb.GetType());
                behaviours.Add(mb);
            }
            else if (c is Camera cam)
            {
                cameras.Add(cam);
            }
            else if (c is Rigidbody2D || c is Collider2D)
            {
                physics.Add(c);
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (!b.awoken && !b.destroyed)
            {
                b.awoken = true;
                Invoke(b, b.messages.Awake);
            }
        }

        static void Awaken(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && go.activeInHierarchy)
                {
                    Awake(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Awaken(child.gameObject);
                }
            }
        }

        internal static void ActivityChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was)
            {
                Awaken(go);
            }
            else if (was && !now)
            {
                foreach (var co in coroutines)
                {
                    if (!co.owner.gameObject.activeInHierarchy)
                    {
                        co.done = true;
                    }
                }
            }
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.started && b.enabled && Live(b))
                {
                    b.started = true;
                    if (Invoke(b, b.messages.Start) is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
        }

        static void Call(Func<Messages, MethodInfo> pick)
        {
            foreach (var b in behaviours.ToArray())
            {
                var m = pick(b.messages);
                if (m != null && b.started && b.enabled && Live(b))
                {
                    Invoke(b, m);
                }
            }
        }

        static void Send(Func<Messages, MethodInfo> pick, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
            {
                var m = pick(b.messages);
                if (m != null && Live(b))
                {
                    Invoke(b, m, args);
                }
            }
        }

        internal static void SendCollision(GameObject go, Collision2D collision)
        {
            foreach (var c in go.components.ToArray())
            {
                // This requires the script to be enabled, whereas Unity also sends collision
                // messages to disabled scripts.
                if (c is MonoBehaviour b && b.messages.OnCollisionEnter2D != null && b.enabled && Live(b))
                {
                    Invoke(b, b.messages.OnCollisionEnter2D, collision);
                }
            }
        }

        // ---- coroutines ----

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                var e = co.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    co.done = true;
                    Report(ex);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator inner)
                {
                    co.stack.Push(inner);
                    continue;
                }
                co.wait = y;
                co.frame = y is WaitForEndOfFrame && (!inFrame || inEndPhase) ? frame + 1 : frame;
                if (y is WaitForSeconds w)
                {
                    co.until = Time.time + w.seconds;
                }
                return;
            }
        }

        static void ResumeCoroutines(bool endPhase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                var w = co.wait;
                bool ready;
                if (w is WaitForEndOfFrame)
                {
                    ready = endPhase && frame >= co.frame;
                }
                else
                {
                    ready = !endPhase && frame > co.frame && (w is WaitForSeconds ? Time.time >= co.until
                        : w is WWW www ? www.isDone : !(w is Coroutine c) || c.done);
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o)
        {
            if (!(o is null) && !destroyQueue.Contains(o))
            {
                destroyQueue.Add(o);
            }
        }

        static void Gather(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children)
            {
                Gather(child.gameObject, all);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Gather(go, all);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                        {
                            Invoke(b, b.messages.OnDestroy);
                        }
                    }
                }
                var p = go.transform.parentT;
                if (p is null)
                {
                    roots.Remove(go);
                }
                else
                {
                    p.children.Remove(go.transform);
                }
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    return;
                }
                if (c is MonoBehaviour b && b.awoken)
                {
                    Invoke(b, b.messages.OnDestroy);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                o.destroyed = true;
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? (original as Component)?.go;
            if (source is null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CloneTree(source, null, map);
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            roots.Add(root);
            Awaken(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType()) { active = src.active, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent is object)
            {
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
            }
            foreach (var c in src.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (var child in src.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool Serializable(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || (t.Namespace ?? "").StartsWith("System"))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            // A null field of a serializable class type stays null in the clone, whereas Unity's
            // serialization gives the clone a new instance.
            if (v == null || v is string)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum)
            {
                return v;
            }
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // This copies by the value's runtime type, while Unity's default serialization uses
            // the field's declared type.
            var result = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFields(v, result, map);
            return result;
        }
    }
}
