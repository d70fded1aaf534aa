// Stand-in for the phone's UI thread: one thread with a message queue, MAUI's dispatcher posting to
// it, a frame ticker for animations, and a way for the host to wait until the app is idle.
using System.Collections.Concurrent;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace CYVANO.JobApp.Device;

public sealed class UiThread : SynchronizationContext, IDisposable
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> _queue = new();
    readonly Thread _thread;
    int _busy;
    int _asyncOperations;
    long _lastWork = Environment.TickCount64;

    public UiThread()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "phone UI" };
        _thread.Start();
    }

    /// <summary>Work that keeps the app busy besides the queue, such as a page being fetched.</summary>
    public Func<bool> IsWorking { get; set; } = () => false;

    public bool IsCurrent => Thread.CurrentThread == _thread;

    /// <summary>async void methods that wait for the user, such as on an open alert; they do not count as work.</summary>
    public int Waiting { get; set; }

    public override void Post(SendOrPostCallback d, object? state)
    {
        Interlocked.Increment(ref _busy);
        _queue.Add((d, state));
    }

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (IsCurrent)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Exception? error = null;
        Post(_ =>
        {
            try { d(state); }
            catch (Exception e) { error = e; }
            finally { done.Set(); }
        }, null);
        done.Wait();
        if (error is not null)
            throw new InvalidOperationException(error.Message, error);
    }

    public T Invoke<T>(Func<T> func)
    {
        T result = default!;
        Send(_ => result = func(), null);
        return result;
    }

    public void Invoke(Action action) => Send(_ => action(), null);

    /// <summary>async void methods of the app count as work until they end.</summary>
    public override void OperationStarted() => Interlocked.Increment(ref _asyncOperations);

    public override void OperationCompleted() => Interlocked.Decrement(ref _asyncOperations);

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Waits until nothing has run or been pending for a short quiet time.</summary>
    public void WaitIdle(int timeoutMilliseconds = 30000)
    {
        var deadline = Environment.TickCount64 + timeoutMilliseconds;
        while (Environment.TickCount64 < deadline)
        {
            var busy = Volatile.Read(ref _busy) > 0 || Volatile.Read(ref _asyncOperations) > Waiting || Invoke(IsWorking);
            if (busy)
                Interlocked.Exchange(ref _lastWork, Environment.TickCount64);
            else if (Environment.TickCount64 - Interlocked.Read(ref _lastWork) > 150)
                return;
            Thread.Sleep(10);
        }
    }

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[phone] unhandled {e.GetType().Name}: {e.Message}{(Environment.GetEnvironmentVariable("PHONE_TRACE") is null ? "" : "\n" + e)}");
            }
            finally
            {
                Interlocked.Decrement(ref _busy);
            }
        }
    }

    public void Dispose() => _queue.CompleteAdding();
}

sealed class PhoneDispatcher(UiThread uiThread) : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => !uiThread.IsCurrent;

    public bool Dispatch(Action action)
    {
        uiThread.Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new PhoneTimer(this);

    public IDispatcher? GetForCurrentThread() => this;

    sealed class PhoneTimer(PhoneDispatcher dispatcher) : IDispatcherTimer
    {
        Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => dispatcher.Dispatch(() =>
            {
                if (!IsRunning)
                    return;
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

/// <summary>Frames for MAUI's animations, about sixty a second, delivered on the UI thread.</summary>
sealed class PhoneTicker(UiThread uiThread) : Ticker
{
    Timer? _timer;

    public override bool IsRunning => _timer is not null;

    public override bool SystemEnabled => Android.Animation.ValueAnimator.AreAnimatorsEnabled();

    public override void Start() =>
        _timer ??= new Timer(_ => uiThread.Post(_ => Fire?.Invoke(), null), null, 0, 1000 / MaxFps);

    public override void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }
}
