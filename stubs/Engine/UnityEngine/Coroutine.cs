// Stand-in for Unity's YieldInstruction, CustomYieldInstruction, Coroutine and AsyncOperation (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>
    /// Unlike Unity's, this class does not implement IEnumerator; Coroutine.Step polls keepWaiting
    /// directly instead.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// Unity's AsyncOperation also has allowSceneActivation, priority and a completed event, which
    /// this one lacks.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal bool done;

        // Resumes until the next yield that waits; a nested IEnumerator runs in place.
        internal void Step()
        {
            if (waitingFor != null)
            {
                if (waitingFor is CustomYieldInstruction cy ? cy.keepWaiting
                    : waitingFor is AsyncOperation ao ? !ao.isDone
                    : waitingFor is Coroutine co && !co.done) return;
                waitingFor = null;
            }
            while (stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogError(ex); break; }
                if (!more) { stack.Pop(); continue; }
                if (e.Current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = e.Current;
                return;
            }
            done = true;
        }
    }
}
