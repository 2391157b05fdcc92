// Stand-in for the Android host (not on this machine): the main thread, a queue with timers.
using System.Diagnostics;

namespace Android;

sealed class Looper : IDispatcher, IDispatcherProvider
{
    readonly object _lock = new();
    readonly PriorityQueue<Action, (long, long)> _queue = new();
    readonly Thread _thread;
    long _seq;
    bool _busy, _quit;

    public Looper()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    static long Now => Stopwatch.GetTimestamp() * 1000 / Stopwatch.Frequency;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action) => DispatchDelayed(TimeSpan.Zero, action);

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        lock (_lock)
        {
            if (_quit)
                return false;
            _queue.Enqueue(action, (Now + (long)Math.Min(delay.TotalMilliseconds, long.MaxValue / 4), _seq++));
            Monitor.PulseAll(_lock);
        }
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public IDispatcher GetForCurrentThread() => this;

    public void Quit()
    {
        lock (_lock)
        {
            _quit = true;
            Monitor.PulseAll(_lock);
        }
    }

    public bool IsIdle
    {
        get
        {
            lock (_lock)
                return !_busy && !(_queue.TryPeek(out _, out var due) && due.Item1 <= Now);
        }
    }

    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired)
            return func();
        var done = new TaskCompletionSource<T>();
        if (!Dispatch(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        }))
            throw new InvalidOperationException("The main thread has stopped.");
        return done.Task.GetAwaiter().GetResult();
    }

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new Context(this));
        while (true)
        {
            Action action;
            lock (_lock)
            {
                _busy = false;
                while (!_quit && !(_queue.TryPeek(out _, out var due) && due.Item1 <= Now))
                    Monitor.Wait(_lock, _queue.TryPeek(out _, out due) ? (int)Math.Clamp(due.Item1 - Now, 0, 1000) : 1000);
                if (_quit)
                    return;
                action = _queue.Dequeue();
                _busy = true;
            }
            // Unlike Android, where an uncaught exception on the main thread ends the app, the
            // exception is recorded through AndroidHost.Crash and the loop goes on with the next
            // action.
            try { action(); }
            catch (Exception e) { AndroidHost.Crash(e); }
        }
    }

    sealed class Context(Looper looper) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => looper.Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class Timer(Looper looper) : IDispatcherTimer
    {
        int _run;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            Schedule(++_run);
        }

        public void Stop()
        {
            IsRunning = false;
            _run++;
        }

        void Schedule(int run) => looper.DispatchDelayed(Interval, () =>
        {
            if (run != _run)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
            if (run == _run)
                Schedule(run);
        });
    }
}
