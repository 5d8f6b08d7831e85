// Stand-in for Android's main thread: one thread runs posted work in order, and async code that starts
// on it comes back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.Simulation
{
    public sealed class MainLoop : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>
        /// Raised on the loop after each piece of work; an exception the work threw comes with it.
        /// </summary>
        public event Action<Exception> Ran;

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        /// <summary>
        /// Work posted after the loop has ended is dropped, as on a phone whose app has gone.
        /// </summary>
        public void Post(Action action)
        {
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        /// <summary>
        /// Runs the function on the loop and waits for its result.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrentThread)
            {
                return function();
            }

            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new InvalidOperationException("The main loop's work failed.", error);
            }
            return result;
        }

        public void Dispose() => _queue.CompleteAdding();

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Exception error = null;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Ran?.Invoke(error);
            }
        }
    }
}
