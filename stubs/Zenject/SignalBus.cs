// Replaces Zenject's signals (Zenject.SignalBus, SignalBusInstaller): declared signals, fired to their subscribers at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public static class SignalExtensions
    {
        public static void DeclareSignal<TSignal>(this DiContainer container) => container.Declare(typeof(TSignal));
    }

    public class SignalBusInstaller : Installer<SignalBusInstaller>
    {
        public override void InstallBindings() => Container.Bind<SignalBus>().AsSingle();
    }

    public class SignalBus
    {
        private readonly DiContainer _container;
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public SignalBus(DiContainer container)
        {
            _container = container;
        }

        public void Fire<TSignal>() => Fire(typeof(TSignal), typeof(TSignal).IsValueType || typeof(TSignal).GetConstructor(Type.EmptyTypes) != null ? (object)Activator.CreateInstance<TSignal>() : null);

        public void Fire<TSignal>(TSignal signal) => Fire(typeof(TSignal) == typeof(object) && signal != null ? signal.GetType() : typeof(TSignal), signal);

        private void Fire(Type type, object signal)
        {
            Check(type);
            if (_subscriptions.TryGetValue(type, out List<Subscription> list))
            {
                foreach (Subscription subscription in list.ToArray())
                {
                    if (!subscription.Removed)
                    {
                        subscription.Invoke(signal);
                    }
                }
            }
        }

        public void Subscribe<TSignal>(Action callback) => Add(typeof(TSignal), callback, _ => callback());

        public void Subscribe<TSignal>(Action<TSignal> callback) => Add(typeof(TSignal), callback, s => callback((TSignal)s));

        public void Unsubscribe<TSignal>(Action callback) => Remove(typeof(TSignal), callback, true);

        public void Unsubscribe<TSignal>(Action<TSignal> callback) => Remove(typeof(TSignal), callback, true);

        public void TryUnsubscribe<TSignal>(Action callback) => Remove(typeof(TSignal), callback, false);

        public void TryUnsubscribe<TSignal>(Action<TSignal> callback) => Remove(typeof(TSignal), callback, false);

        private void Check(Type type)
        {
            if (!_container.IsDeclared(type))
            {
                throw new ZenjectException($"Fired or subscribed to undeclared signal '{type}'");
            }
        }

        private void Add(Type type, Delegate callback, Action<object> invoke)
        {
            Check(type);
            if (!_subscriptions.TryGetValue(type, out List<Subscription> list))
            {
                _subscriptions[type] = list = new List<Subscription>();
            }
            if (list.Any(s => s.Callback.Equals(callback)))
            {
                throw new ZenjectException($"Subscribed twice to signal '{type}' with the same callback");
            }
            list.Add(new Subscription { Callback = callback, Invoke = invoke });
        }

        private void Remove(Type type, Delegate callback, bool required)
        {
            Subscription found = null;
            if (_subscriptions.TryGetValue(type, out List<Subscription> list))
            {
                found = list.FirstOrDefault(s => s.Callback.Equals(callback));
            }
            if (found == null)
            {
                if (required)
                {
                    throw new ZenjectException($"Unsubscribed from signal '{type}' without a matching subscription");
                }
                return;
            }
            found.Removed = true;
            list.Remove(found);
        }

        private class Subscription
        {
            public Delegate Callback;
            public Action<object> Invoke;
            public bool Removed;
        }
    }
}
