// Stands in for Unity's engine (coroutines): the plainest working stand-in. A coroutine waits on null
// (the next frame), WaitForSeconds (scaled time), a Coroutine (until it ends), a WWW or an
// AssetBundleRequest (until done); a yielded IEnumerator runs as a sub-coroutine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private int waitFrame;
        private double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        /// <summary>
        /// Whatever it waits on, a coroutine goes on no sooner than the next frame.
        /// </summary>
        internal bool IsReady()
        {
            if (Engine.FrameCount <= waitFrame)
                return false;
            if (waitingFor is WaitForSeconds)
                return Time.Now >= resumeAt - 0.000001;
            var coroutine = waitingFor as Coroutine;
            if (coroutine != null)
                return coroutine.done;
            var www = waitingFor as WWW;
            if (www != null)
                return www.isDone;
            var request = waitingFor as AssetBundleRequest;
            if (request != null)
                return request.isDone;
            return true;
        }

        /// <summary>
        /// Runs the routine up to its next yield; an exception is logged and ends the coroutine.
        /// </summary>
        internal void Resume()
        {
            while (!done)
            {
                var current = stack.Peek();
                bool more;
                try
                {
                    more = current.MoveNext();
                }
                catch (System.Exception e)
                {
                    Engine.LogException(e);
                    done = true;
                    return;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                var nested = current.Current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current.Current;
                waitFrame = Engine.FrameCount;
                var wait = waitingFor as WaitForSeconds;
                if (wait != null)
                    resumeAt = Time.Now + wait.seconds;
                return;
            }
        }
    }
}
