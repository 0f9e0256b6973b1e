// Stand-in for the Unity Thread Helper plug-in's dispatcher.
using System;
using System.Collections.Generic;

namespace UnityThreading
{
    /// <summary>
    /// A thread-safe queue of actions for the main thread. An action is never run inside
    /// Dispatch, even on the main thread: it waits for the helper's next Update.
    /// </summary>
    public class Dispatcher
    {
        private readonly object gate = new object();
        private List<Action> queued = new List<Action>();

        public void Dispatch(Action action)
        {
            lock (gate)
            {
                queued.Add(action);
            }
        }

        /// <summary>
        /// Runs what was queued before this call; actions queued while they run wait for the next
        /// frame. If one throws, the ones after it stay queued for the next frame.
        /// </summary>
        internal void RunQueued()
        {
            List<Action> run;
            lock (gate)
            {
                run = queued;
                queued = new List<Action>();
            }
            int i = 0;
            try
            {
                for (; i < run.Count; i++)
                {
                    run[i]();
                }
            }
            finally
            {
                if (i < run.Count - 1)
                {
                    lock (gate)
                    {
                        queued.InsertRange(0, run.GetRange(i + 1, run.Count - i - 1));
                    }
                }
            }
        }
    }
}
