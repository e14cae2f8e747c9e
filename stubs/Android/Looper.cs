// Stand-in for Android: the main (UI) thread's message loop, with delayed messages and idle handlers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        static readonly object creating = new object();
        static Looper main;

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<(long due, long seq, Action action)> delayed = new List<(long, long, Action)>();
        readonly List<Action> idleHandlers = new List<Action>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        long sequence;
        bool running;
        long lastActivity;

        /// <summary>The main thread's loop, started on first use.</summary>
        public static Looper MainLooper
        {
            get
            {
                lock (creating)
                    return main ??= new Looper();
            }
        }

        Looper()
        {
            // The loop runs on a new background thread, made on first use of MainLooper, so it
            // neither keeps the process alive nor is the thread that asked for it; Android's main
            // looper runs on the app's own main thread.
            thread = new Thread(Loop) { Name = "main", IsBackground = true };
            thread.Start();
        }

        public Thread Thread => thread;

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        /// <summary>An exception that escaped a message: on a phone the app would crash.</summary>
        public event Action<Exception> Crashed;

        /// <summary>Time since the loop last ran a message, or zero while it is running one or has one due.</summary>
        public TimeSpan IdleFor
        {
            get
            {
                lock (gate)
                {
                    if (running || queue.Count > 0 || (delayed.Count > 0 && delayed[0].due <= clock.ElapsedMilliseconds))
                        return TimeSpan.Zero;
                    return TimeSpan.FromMilliseconds(clock.ElapsedMilliseconds - lastActivity);
                }
            }
        }

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public void PostDelayed(Action action, TimeSpan delay)
        {
            lock (gate)
            {
                var entry = (clock.ElapsedMilliseconds + (long)delay.TotalMilliseconds, sequence++, action);
                int i = delayed.FindIndex(d => d.due > entry.Item1);
                delayed.Insert(i < 0 ? delayed.Count : i, entry);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs after each message, as a renderer's pass runs before the messages that follow a change.</summary>
        public void AddIdleHandler(Action handler)
        {
            lock (gate)
                idleHandlers.Add(handler);
        }

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Send<T>(Func<T> function)
        {
            if (IsCurrentThread)
                return function();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            bool idlePending = false;
            while (true)
            {
                Action action = null;
                lock (gate)
                {
                    while (true)
                    {
                        long now = clock.ElapsedMilliseconds;
                        while (delayed.Count > 0 && delayed[0].due <= now)
                        {
                            queue.Enqueue(delayed[0].action);
                            delayed.RemoveAt(0);
                        }
                        // The renderer's pass comes before the next message, as Android's traversal does.
                        if (idlePending)
                            break;
                        if (queue.Count > 0)
                        {
                            action = queue.Dequeue();
                            break;
                        }
                        Monitor.Wait(gate, delayed.Count > 0 ? (int)Math.Max(1, delayed[0].due - now) : Timeout.Infinite);
                    }
                    running = true;
                }
                try
                {
                    if (action != null)
                        action();
                    else
                    {
                        Action[] handlers;
                        lock (gate)
                            handlers = idleHandlers.ToArray();
                        foreach (var handler in handlers)
                            handler();
                    }
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                finally
                {
                    // A pass of idle handlers is owed after each message and runs before the next
                    // one, so handlers run even while messages wait and are never dropped;
                    // Android's idle handlers run only when no message is due and are removed once
                    // they return false.
                    idlePending = action != null;
                    lock (gate)
                    {
                        running = false;
                        lastActivity = clock.ElapsedMilliseconds;
                    }
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper) => this.looper = looper;

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Send(() => { d(state); return 0; });

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
