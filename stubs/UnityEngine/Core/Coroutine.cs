// Stand-in for Unity's coroutines and yield instructions (engine not on these machines): a
// coroutine runs to its first yield when started, then resumes after Update once what it waits for
// is over: a frame (null or any other value), WaitForSeconds, a nested Coroutine, or an operation
// that is not done yet (WWW, AsyncOperation).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progress_;
        internal bool done;
        public bool allowSceneActivation = true;
        public float progress { get { return progress_; } }
        public bool isDone { get { return done; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        object waitingFor;
        float resumeTime;
        int yieldFrame;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>True when what the coroutine waits for is over.</summary>
        internal bool Ready()
        {
            if (finished || Time.frameCount <= yieldFrame) return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= resumeTime;
                case Coroutine c: return c.finished;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        internal void Step()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Stop();
                return;
            }
            waitingFor = routine.Current;
            yieldFrame = Time.frameCount;
            if (waitingFor is WaitForSeconds w) resumeTime = Time.time + w.seconds;
        }
    }
}
