// Stand-in for Android.OS: the main loop (Looper + its SynchronizationContext), AsyncTask, Handler, Bundle, Build.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public sealed class Looper
    {
        static readonly Queue<Action> queue = new Queue<Action>();
        static int busy;
        static DateTime last = DateTime.UtcNow;
        internal static Thread Thread;
        internal static readonly List<Exception> Errors = new List<Exception>();
        internal static int QuietMs = 150;
        internal static readonly SynchronizationContext Context = new LoopContext();

        internal static void Post(Action a)
        {
            lock (queue) { queue.Enqueue(a); last = DateTime.UtcNow; Monitor.PulseAll(queue); }
        }

        internal static void BeginWork() { lock (queue) busy++; }
        internal static void EndWork() { lock (queue) { busy--; last = DateTime.UtcNow; } }

        internal static bool OnLoop => Thread.CurrentThread == Thread;

        // Runs posted work on the calling thread until nothing is queued, no background work is pending and the loop was quiet for QuietMs.
        internal static void RunUntilIdle(int timeoutMs = 120000)
        {
            var prev = SynchronizationContext.Current;
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Context);
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            try
            {
                while (DateTime.UtcNow < end)
                {
                    Action a = null;
                    lock (queue)
                    {
                        if (queue.Count > 0) a = queue.Dequeue();
                        else if (busy == 0 && (DateTime.UtcNow - last).TotalMilliseconds >= QuietMs) return;
                        else { Monitor.Wait(queue, 10); continue; }
                    }
                    try { a(); }
                    catch (Exception e) { Errors.Add(e); }
                    lock (queue) last = DateTime.UtcNow;
                }
            }
            finally { SynchronizationContext.SetSynchronizationContext(prev); }
        }

        // Runs a device command on the loop's thread.
        internal static T OnLoopRun<T>(Func<T> f)
        {
            var prev = SynchronizationContext.Current;
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Context);
            try { return f(); } finally { SynchronizationContext.SetSynchronizationContext(prev); }
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { Looper.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state)
            {
                if (OnLoop) d(state);
                else { var done = new ManualResetEventSlim(); Looper.Post(() => { try { d(state); } finally { done.Set(); } }); done.Wait(); }
            }
            public override SynchronizationContext CreateCopy() { return this; }
        }
    }

    public abstract class AsyncTask : Java.Lang.Object
    {
        protected virtual void OnPreExecute() { }
        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        protected virtual void OnPostExecute(Java.Lang.Object result) { }

        /// <summary>
        /// Unlike Android, a second Execute on the same task is not refused, and a DoInBackground
        /// exception is rethrown on the loop, where RunUntilIdle records it in Errors instead of
        /// ending the app.
        /// </summary>
        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            OnPreExecute();
            Looper.BeginWork();
            Task.Run(() =>
            {
                Java.Lang.Object r = null;
                Exception ex = null;
                try { r = DoInBackground(@params); } catch (Exception e) { ex = e; }
                Looper.Post(() =>
                {
                    Looper.EndWork();
                    if (ex != null) throw new AggregateException("AsyncTask.DoInBackground failed", ex);
                    OnPostExecute(r);
                });
            });
            return this;
        }
    }

    public interface IBinder { }

    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        T Get<T>(string key, T def) { return Map.TryGetValue(key, out var v) && v is T t ? t : def; }
        public string GetString(string key) { return Get<string>(key, null); }
        public void PutString(string key, string value) { Map[key] = value; }
        public int GetInt(string key) { return Get(key, 0); }
        public int GetInt(string key, int def) { return Get(key, def); }
    }

    public enum BuildVersionCodes { N = 24 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports Android 7.0, API level 24, whatever the host is.
            /// </summary>
            public static string Release => "7.0";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.N;
        }
    }
}
