// Stand-in for the Windows Phone 7 platform: Microsoft.Phone.Reactive, handed on to the NuGet
// package System.Reactive. Scheduler.Dispatcher posts to the phone's UI thread dispatcher.
namespace Microsoft.Phone.Reactive
{
    using System;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Threading;
    using System.Windows;
    using Rx = System.Reactive.Linq.Observable;

    public static class Observable
    {
        public static IObservable<EventPattern<TEventArgs>> FromEvent<TEventArgs>(Action<EventHandler<TEventArgs>> addHandler, Action<EventHandler<TEventArgs>> removeHandler)
        {
            // Events come as System.Reactive's EventPattern here, where the phone's library gives
            // IEvent<TEventArgs>; both carry Sender and EventArgs.
            return Rx.FromEventPattern(addHandler, removeHandler);
        }

        public static IObservable<TSource> Merge<TSource>(params IObservable<TSource>[] sources)
        {
            return Rx.Merge(sources);
        }

        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime);
        }

        public static IObservable<TResult> Select<TSource, TResult>(this IObservable<TSource> source, Func<TSource, TResult> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<TSource> Where<TSource>(this IObservable<TSource> source, Func<TSource, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<TSource> TakeUntil<TSource, TOther>(this IObservable<TSource> source, IObservable<TOther> other)
        {
            return Rx.TakeUntil(source, other);
        }

        public static IObservable<TSource> SubscribeOn<TSource>(this IObservable<TSource> source, IScheduler scheduler)
        {
            return Rx.SubscribeOn(source, scheduler);
        }

        public static IObservable<TSource> ObserveOn<TSource>(this IObservable<TSource> source, IScheduler scheduler)
        {
            return Rx.ObserveOn(source, scheduler);
        }
    }

    public static class Scheduler
    {
        private static readonly IScheduler _dispatcher = new SynchronizationContextScheduler(new DispatcherContext());

        public static IScheduler ThreadPool
        {
            get { return ThreadPoolScheduler.Instance; }
        }

        public static IScheduler Dispatcher
        {
            get { return _dispatcher; }
        }

        private sealed class DispatcherContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => d(state));
            }
        }
    }
}
