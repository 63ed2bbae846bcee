// Stand-in for the MvvmCross Messenger plugin (not served by NuGet here): synchronous publish/subscribe keyed by the exact message type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    /// <summary>How the messenger holds the delivery action. Weak: only the subscription token keeps it alive.</summary>
    public enum MvxReference
    {
        Weak,
        Strong,
    }

    /// <summary>Disposing the token ends the subscription. The token holds the delivery action strongly.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _unsubscribe;

        // Kept only to hold a weakly subscribed delivery action alive as long as the token lives.
        private readonly object _deliveryAction;

        internal MvxSubscriptionToken(Action unsubscribe, object deliveryAction)
        {
            _unsubscribe = unsubscribe;
            _deliveryAction = deliveryAction;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
        }
    }

    public interface IMvxMessenger
    {
        /// <summary>Subscribes to messages of exactly type TMessage. The tag is accepted and not used.</summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        /// <summary>Delivers synchronously to the subscribers of typeof(TMessage); a subscriber's exception comes out of Publish.</summary>
        void Publish<TMessage>(TMessage message)
            where TMessage : MvxMessage;

        /// <summary>Delivers synchronously to the subscribers of message.GetType().</summary>
        void Publish(MvxMessage message);

        /// <summary>Whether any live subscription exists for exactly TMessage.</summary>
        bool HasSubscriptionsFor<TMessage>()
            where TMessage : MvxMessage;
    }

    /// <summary>
    /// The messenger. Publish takes a snapshot of the subscribers first, so subscribing or disposing tokens from a
    /// delivery action affects the next Publish only. Weak subscriptions whose token was collected are dropped.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }

            var subscription = new Subscription<TMessage>(deliveryAction, reference == MvxReference.Strong);
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    list = new List<Subscription>();
                    _subscriptions.Add(typeof(TMessage), list);
                }

                list.Add(subscription);
            }

            return new MvxSubscriptionToken(() => Unsubscribe(typeof(TMessage), subscription), deliveryAction);
        }

        public void Publish<TMessage>(TMessage message)
            where TMessage : MvxMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            Deliver(typeof(TMessage), message);
        }

        public void Publish(MvxMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            Deliver(message.GetType(), message);
        }

        public bool HasSubscriptionsFor<TMessage>()
            where TMessage : MvxMessage
        {
            return Snapshot(typeof(TMessage)).Length > 0;
        }

        private void Deliver(Type messageType, MvxMessage message)
        {
            foreach (var deliver in Snapshot(messageType))
            {
                deliver(message);
            }
        }

        /// <summary>The live delivery actions for the type, in subscription order; drops the collected ones.</summary>
        private Action<MvxMessage>[] Snapshot(Type messageType)
        {
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(messageType, out var list))
                {
                    return Array.Empty<Action<MvxMessage>>();
                }

                var alive = new List<Action<MvxMessage>>(list.Count);
                foreach (var subscription in list.ToList())
                {
                    var deliver = subscription.GetDelivery();
                    if (deliver == null)
                    {
                        list.Remove(subscription);
                    }
                    else
                    {
                        alive.Add(deliver);
                    }
                }

                return alive.ToArray();
            }
        }

        private void Unsubscribe(Type messageType, Subscription subscription)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var list))
                {
                    list.Remove(subscription);
                }
            }
        }

        private abstract class Subscription
        {
            /// <summary>The delivery action, held strongly by the caller while it runs; null once a weak one was collected.</summary>
            public abstract Action<MvxMessage> GetDelivery();
        }

        private sealed class Subscription<TMessage> : Subscription
            where TMessage : MvxMessage
        {
            private readonly Action<TMessage> _strong;
            private readonly WeakReference<Action<TMessage>> _weak;

            public Subscription(Action<TMessage> deliveryAction, bool strong)
            {
                if (strong)
                {
                    _strong = deliveryAction;
                }
                else
                {
                    _weak = new WeakReference<Action<TMessage>>(deliveryAction);
                }
            }

            public override Action<MvxMessage> GetDelivery()
            {
                var deliveryAction = _strong ?? (_weak.TryGetTarget(out var target) ? target : null);
                if (deliveryAction == null)
                {
                    return null;
                }

                return message => deliveryAction((TMessage)message);
            }
        }
    }
}
