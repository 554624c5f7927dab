/*
 * Lets any thread hand work to Unity's main thread. Callers enqueue under a lock into a static
 * queue, and Update drains that queue each frame, starting each item as a coroutine on this
 * component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Managers.AsyncManager
{
    public class AsyncManager : MonoBehaviour
    {
        public void Update()
        {
            // Pairs with the lock in InvokeIntoMainThread, since other threads may enqueue while
            // this frame drains; everything queued runs within this one frame.
            lock (ExecutionQueue)
            {
                while (ExecutionQueue.Count > 0)
                {
                    ExecutionQueue.Dequeue().Invoke();
                }
            }
        }

        public void InvokeIntoMainThread(IEnumerator action)
        {
            lock (ExecutionQueue)
            {
                ExecutionQueue.Enqueue(() => { StartCoroutine(action); });
            }
        }

        public void InvokeIntoMainThread(Action action)
        {
            InvokeIntoMainThread(ActionWrapper(action));
        }

        /// <summary>
        /// StartCoroutine runs the body up to its first yield at once, so the action executes
        /// inside the Update that dequeues it.
        /// </summary>
        private IEnumerator ActionWrapper(Action a)
        {
            a.Invoke();
            yield return null;
        }

        /// <summary>
        /// Static, so every AsyncManager instance shares this one queue.
        /// </summary>
        private static readonly Queue<Action> ExecutionQueue = new Queue<Action>();
    }
}
