// Stand-in for the Unity engine (UnityEngine.AndroidJavaClass, AndroidJavaObject): records each call and returns
// default values (a fresh AndroidJavaObject where one is asked for).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Every call made, as "class.member(args)" (for the host and tests).</summary>
        public static readonly List<string> StandInCalls = new List<string>();

        internal readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Record<T>(methodName, args);
        }

        internal T Record<T>(string member, object[] args)
        {
            StandInCalls.Add(className + "." + member + "(" + string.Join(", ", args) + ")");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            return Record<T>(fieldName, new object[0]);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Record<T>(methodName, args);
        }
    }
}
