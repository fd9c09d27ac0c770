// Stand-in for the Unity engine: Android bridge (no device) and engine exceptions. No rendering and no physics.
using System;

namespace UnityEngine
{
    /// <summary>
    /// No Android device here: calls do nothing and answer default values (an inert object where an object is asked for).
    /// </summary>
    public partial class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        internal string className { get; private set; }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }

        public T Get<T>(string fieldName) { return Answer<T>(fieldName); }

        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }

        public void Dispose()
        {
        }

        private static T Answer<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(member);
            if (typeof(T) == typeof(AndroidJavaClass))
                return (T)(object)new AndroidJavaClass(member);
            return default(T);
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public partial class MissingComponentException : SystemException
    {
        public MissingComponentException(string message) : base(message)
        {
        }
    }

    public partial class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
