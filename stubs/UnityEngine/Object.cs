// Stand-in for the Unity engine (UnityEngine.Object, ScriptableObject, TextAsset, Debug, attributes): plain, only what the scripts call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Ids come from a rising counter, and == treats a destroyed object as null.
    /// </summary>
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID()
        {
            return id;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            StandIn.QueueDestroy(obj);
        }

        /// <summary>
        /// Empty here, while Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)StandIn.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)StandIn.Clone(original, position);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class UnityException : Exception
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        /// <summary>
        /// Warnings and errors print to standard output exactly like Log.
        /// </summary>
        public static void LogWarning(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine(message);
        }
    }
}
