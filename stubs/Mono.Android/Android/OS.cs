// Stands in for Android.OS (Mono.Android): the saved-state Bundle, and the main thread's Looper and
// Handler. The main (UI) thread runs its Looper: one queue of actions, run one after another; its
// SynchronizationContext posts to that queue, so awaits in UI code come back to the main thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Bundle
    {
    }

    public sealed class Looper
    {
        [ThreadStatic]
        static Looper current;

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        Looper(Thread thread)
        {
            this.thread = thread;
        }

        public static Looper MainLooper { get; private set; }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public static Looper MyLooper() => current;

        /// <summary>Makes the calling thread the main thread.</summary>
        public static void PrepareMainLooper()
        {
            if (MainLooper != null)
                throw new InvalidOperationException("The main Looper has already been prepared.");
            current = MainLooper = new Looper(Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        /// <summary>
        /// Runs the calling thread's queue until Quit. An exception thrown by an action leaves Loop
        /// (on a phone it ends the app); calling Loop again goes on with the next action.
        /// </summary>
        public static void Loop()
        {
            foreach (var action in current.queue.GetConsumingEnumerable())
                action();
        }

        public void Quit() => queue.CompleteAdding();

        internal bool Enqueue(Action action)
        {
            try
            {
                queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false; // the looper has quit
            }
        }
    }

    public class Handler
    {
        readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action) => looper.Enqueue(action);

        public bool PostDelayed(Action action, long delayMillis)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                looper.Enqueue(action);
            });
            timer.Change(Math.Max(0, delayMillis), Timeout.Infinite);
            return true;
        }
    }

    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper looper;

        public LooperSynchronizationContext(Looper looper)
        {
            this.looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                looper.Enqueue(() =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
                if (error != null)
                    throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
