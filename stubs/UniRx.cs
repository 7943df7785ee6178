// Stand-in for UniRx (namespace UniRx): only Return, Timer, Delay, Timeout, Subscribe and
// ObservableWWW.Post, handed on to System.Reactive with a scheduler that runs on the player loop,
// so callbacks come between frames as they do in Unity.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>Runs scheduled work on the player loop, at the first frame after it is due.</summary>
    public sealed class MainThreadScheduler : IScheduler
    {
        public static readonly MainThreadScheduler Instance = new MainThreadScheduler();
        readonly List<KeyValuePair<DateTimeOffset, Action>> queue = new List<KeyValuePair<DateTimeOffset, Action>>();

        MainThreadScheduler() { Player.onFrame += RunDue; }

        void RunDue()
        {
            List<Action> due;
            lock (queue)
            {
                due = new List<Action>();
                foreach (var item in queue.ToArray())
                    if (item.Key <= Now) { queue.Remove(item); due.Add(item.Value); }
            }
            foreach (Action a in due) Player.Call(a);
        }

        public DateTimeOffset Now { get { return DateTimeOffset.Now; } }
        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, Now, action);
        }
        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, Now + dueTime, action);
        }
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var cancel = new BooleanDisposable();
            var inner = new SerialDisposable();
            lock (queue) queue.Add(new KeyValuePair<DateTimeOffset, Action>(dueTime, () =>
            {
                if (!cancel.IsDisposed) inner.Disposable = action(this, state);
            }));
            return new CompositeDisposable(cancel, inner);
        }
    }

    public static class Observable
    {
        public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }
        public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, MainThreadScheduler.Instance); }
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, MainThreadScheduler.Instance);
        }
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Timeout(source, dueTime, MainThreadScheduler.Instance);
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, e => Player.Call(() => { throw e; }));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, onError);
        }
    }

    public static class ObservableWWW
    {
        /// <summary>POSTs the form; the answer's text, or an error for a failed request or status.</summary>
        public static IObservable<string> Post(string url, WWWForm form)
        {
            return Rx.ObserveOn(Rx.FromAsync(async cancel =>
            {
                HttpResponseMessage res = await WWW.http.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel);
                res.EnsureSuccessStatusCode();
                return await res.Content.ReadAsStringAsync(cancel);
            }), MainThreadScheduler.Instance);
        }
    }
}
