// Stand-in for Android's main thread (part of the Android platform stand-in): one dedicated thread
// that runs posted work in order. It is the thread's SynchronizationContext, so awaits begun on it
// come back to it, and it counts the async void methods begun on it that have not yet ended.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        int _pending, _operations;
        long _lastWork;
        volatile bool _quit;

        /// <summary>The main thread of the running app (see Android.App.ActivityThread).</summary>
        public static Looper MainLooper => Android.App.ActivityThread.Current?.Looper;

        public Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public Thread Thread { get; }

        /// <summary>Runs on this thread each time its queue runs empty (Android's IdleHandler).</summary>
        public event Action Idle;

        /// <summary>An exception that escaped work on this thread: on a phone it would stop the app.</summary>
        public event Action<Exception> Crashed;

        /// <summary>No work waits or runs.</summary>
        public bool IsIdle => Volatile.Read(ref _pending) == 0;

        /// <summary>Async void methods begun on this thread that have not yet ended.</summary>
        public int Operations => Volatile.Read(ref _operations);

        /// <summary>Time since the last work on this thread ended.</summary>
        public TimeSpan QuietFor => TimeSpan.FromTicks(_clock.Elapsed.Ticks - Interlocked.Read(ref _lastWork));

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            try { _queue.Add((d, state)); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref _pending); } // quit: work for a dead thread is dropped
        }

        public void Post(Action action) => Post(_ => action(), null);

        public void PostDelayed(Action action, TimeSpan delay) =>
            Task.Delay(delay).ContinueWith(_ => Post(action), TaskScheduler.Default);

        /// <summary>Runs the work on this thread and waits for it; false when it did not end in time.</summary>
        public bool Send(Action action, TimeSpan timeout)
        {
            if (IsCurrentThread)
            {
                action();
                return true;
            }
            var done = new ManualResetEventSlim();
            Post(() => { try { action(); } finally { done.Set(); } });
            return done.Wait(timeout);
        }

        public override void Send(SendOrPostCallback d, object state) => Send(() => d(state), Timeout.InfiniteTimeSpan);

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>Ends the thread after the work it runs now; what is queued or posted later is dropped.</summary>
        public void Quit()
        {
            _quit = true;
            _queue.CompleteAdding();
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                if (_quit) break;
                try
                {
                    work.Callback(work.State);
                    if (_queue.Count == 0) Idle?.Invoke();
                }
                catch (Exception e)
                {
                    if (Crashed != null) Crashed(e); else Console.Error.WriteLine(e);
                }
                finally
                {
                    Interlocked.Exchange(ref _lastWork, _clock.Elapsed.Ticks);
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }
}
