// Stand-in for Unity's MonoBehaviour (engine not available here).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the routine at once up to its first yield, then from EngineLoop.RunFrame.
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.Start(this, routine);

        // Only stops coroutines started by name, and none are: does nothing, as in Unity.
        public void StopCoroutine(string methodName) { }

        // Calls the method (any access) by name after `time` seconds.
        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time);

        internal override Component Clone()
        {
            MonoBehaviour mb = (MonoBehaviour)base.Clone();
            mb.awoken = mb.started = false;
            return mb;
        }
    }
}
