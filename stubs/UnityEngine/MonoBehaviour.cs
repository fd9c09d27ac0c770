// Stand-in for the Unity engine: MonoBehaviour (script base, coroutines). Plain behaviour, no rendering and no physics.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool _Awoken;
        internal bool _Started;

        /// <summary>
        /// Runs the routine at once up to its first yield, then from the frame loop (after Update).
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        /// <summary>
        /// Starts the IEnumerator method of that name (private ones and those of base classes too).
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName, System.Type.EmptyTypes);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)Engine.Call(method, this, null);
            return routine == null ? null : Engine.StartCoroutine(this, routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
