using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talverix.Unity
{
    /// <summary>
    /// Hands work from any thread over to Unity's main thread, which runs it in order in Update.
    /// </summary>
    public class UnityDispatcher : MonoBehaviour
    {
        private readonly Queue<Action> actions = new Queue<Action>();

        internal void Dispatch(Action action)
        {
            if (action == null)
                return;

            lock (actions)
            {
                actions.Enqueue(action);
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (actions)
                {
                    if (actions.Count == 0)
                        return;
                    action = actions.Dequeue();
                }
                action();
            }
        }
    }
}
