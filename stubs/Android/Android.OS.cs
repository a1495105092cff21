// Stand-in for Mono.Android's Android.OS namespace (only what the app calls): the main looper that runs the app's
// UI work on one thread, Handler, Bundle, Build and Process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.App;

namespace Android.OS
{
    public sealed class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        internal readonly List<IDisposable> Timers = new List<IDisposable>();

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; private set; }

        public static void PrepareMainLooper()
        {
            var looper = new Looper();
            // Android makes the calling thread the main thread; this stub instead starts a new
            // background thread named main and loops there at once.
            looper.Thread = new Thread(looper.Loop) { IsBackground = true, Name = "main" };
            MainLooper = looper;
            looper.Thread.Start();
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Launcher.Crash(e);
                }
            }
        }

        internal bool Post(Action action)
        {
            try
            {
                queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        internal void StartTimer(TimeSpan due, TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (!Post(() => { if (!callback()) Stop(timer); }))
                    Stop(timer);
            });
            lock (Timers)
                Timers.Add(timer);
            timer.Change(due, interval);
        }

        void Stop(Timer timer)
        {
            lock (Timers)
                Timers.Remove(timer);
            timer.Dispose();
        }

        public void Quit()
        {
            lock (Timers)
            {
                Timers.ForEach(t => t.Dispose());
                Timers.Clear();
            }
            queue.CompleteAdding();
        }

        class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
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

        public bool Post(Action action)
        {
            return looper.Post(action);
        }
    }

    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object Get(string key)
        {
            values.TryGetValue(key, out var value);
            return value;
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        internal void Put(string key, object value)
        {
            values[key] = value;
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 29 (Q) whatever the machine; Android reports the device's level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }

        /// <summary>Ends the app: its main looper, its timers and its alarms stop.</summary>
        public static void KillProcess(int pid)
        {
            Launcher.Show("app ended");
            // The pid is ignored and the .NET process itself keeps running; Android would kill the
            // process.
            Looper.MainLooper.Quit();
        }
    }
}
