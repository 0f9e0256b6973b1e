// Engine stand-in: coroutine handles and the yield instructions the engine waits on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of what a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        float readyTime;
        int readyFrame;

        internal void Wait(object current)
        {
            wait = current;
            readyFrame = Engine.FrameCount + 1;
            if (current is WaitForSeconds w)
            {
                readyTime = Time.time + w.seconds;
            }
        }

        internal bool Ready()
        {
            switch (wait)
            {
                case Coroutine other: return other.done;
                case AsyncOperation operation: return operation.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case WaitForSeconds _: return Engine.FrameCount >= readyFrame && Time.time >= readyTime;
                case WaitForEndOfFrame _: return false;
                default: return Engine.FrameCount >= readyFrame;
            }
        }
    }

    /// <summary>Resumes the coroutine once this many seconds of game time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes the coroutine at the end of the current frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A wait that lasts while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    /// <summary>A background operation a coroutine can wait on.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal System.Func<bool> done = () => true;

        public bool isDone => done();
    }
}
