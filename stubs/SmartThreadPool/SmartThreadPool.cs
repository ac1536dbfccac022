// Stand-in for SmartThreadPool (Amib.Threading): a pool that runs queued work items by priority, at most
// maxWorkerThreads at a time, on the .NET thread pool.
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
    public delegate void Action();

    public enum WorkItemPriority
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest,
    }

    public class SmartThreadPool
    {
        private readonly int idleTimeout;
        private readonly int maxWorkerThreads;
        private readonly int minWorkerThreads;
        private readonly Queue<Action>[] queues = new Queue<Action>[5];
        private int running;

        public SmartThreadPool(int idleTimeout, int maxWorkerThreads, int minWorkerThreads)
        {
            this.idleTimeout = idleTimeout;
            this.maxWorkerThreads = maxWorkerThreads;
            this.minWorkerThreads = minWorkerThreads;
            for (int i = 0; i < queues.Length; i++)
            {
                queues[i] = new Queue<Action>();
            }
        }

        public void QueueWorkItem(Action callback, WorkItemPriority priority)
        {
            lock (queues)
            {
                queues[(int)priority].Enqueue(callback);
                if (running >= maxWorkerThreads)
                {
                    return;
                }
                running++;
            }
            ThreadPool.QueueUserWorkItem(_ => Work());
        }

        // A worker takes the highest-priority item until none is left. An item's exception is kept from the
        // worker (SmartThreadPool stores it in the item's result, which the app doesn't keep); it is logged.
        private void Work()
        {
            while (true)
            {
                Action next = null;
                lock (queues)
                {
                    for (int i = queues.Length - 1; i >= 0 && next == null; i--)
                    {
                        if (queues[i].Count > 0)
                        {
                            next = queues[i].Dequeue();
                        }
                    }
                    if (next == null)
                    {
                        running--;
                        return;
                    }
                }
                try
                {
                    next();
                }
                catch (System.Exception e)
                {
                    Android.Util.Log.Warn("SmartThreadPool", "work item failed: " + e);
                }
            }
        }
    }
}
