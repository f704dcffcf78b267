/*
 * Delivers typed messages to handlers kept in one static map, reached through a lazily created
 * singleton. Register files each handler under its recipient, context and message type. Send runs
 * every handler whose stored context matches and whose delegate fits the message type, on the
 * caller's thread and whatever its recipient. Unregister removes a recipient's handlers for one
 * context across all types. A null context is its own channel, reached only by calls that also
 * pass null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace WelvoRix
{
    /// <summary>
    /// This map is separate from MessengerService's, so handlers registered here are never reached
    /// by MessengerService.Send.
    /// </summary>
    [Obsolete("Usar MessengerService")]
    internal class Messenger
    {
        private static readonly object CreationLock = new object();
        private static Messenger _instance;

        /// <summary>
        /// Static, so it outlives any instance. Entries keep their recipient and handler referenced
        /// until Unregister removes them.
        /// </summary>
        private static readonly ConcurrentDictionary<MessengerKey, object> Dictionary =
            new ConcurrentDictionary<MessengerKey, object>();

        //recipient > MessengerID => recipient > children ID

        private Messenger()
        {

        }

        public static Messenger Default
        {
            get
            {
                // The outer test skips the lock once the instance exists. The inner test stops two
                // threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (CreationLock)
                    {
                        // ReSharper disable once RedundantCheckBeforeAssignment
                        if (_instance == null)
                        {
                            _instance = new Messenger();
                        }
                    }
                }

                return _instance;
            }
        }

        public void Register<T>(object recipient, Action<T> action)
        {
            Register(recipient, action, null);
        }

        public void Register<T>(object recipient, Action<T> action, object msgID)
        {
            var thekey = new MessengerKey(recipient, msgID, typeof(T));
            // TryAdd keeps the first handler per key. For example, Register<string>(vm, a, "x")
            // followed by Register<string>(vm, b, "x") leaves only a, and b is dropped without
            // error.
            Dictionary.TryAdd(thekey, action);
        }

        public void Unregister(object recipient)
        {
            // Only registrations made without a context are removed.
            Unregister(recipient, null);
        }

        public void Unregister(object recipient, object context)
        {
            object dummy;
            // Quita la suscripción de cada tipo de mensaje del receptor con ese contexto.
            foreach (var key in Dictionary.Keys.Where(k => Equals(k.Recipient, recipient) && Equals(k.Context, context)))
            {
                // Keys is a snapshot, so removing entries inside the loop does not disturb it. A
                // recipient with both string and int handlers in this context loses both.
                Dictionary.TryRemove(key, out dummy);
            }
        }

        public void Send<T>(T message)
        {
            Send(message, null);
        }

        public void Send<T>(T message, object context)
        {
            IEnumerable<KeyValuePair<MessengerKey, object>> executeaction;

            if (context == null)
                executeaction = from r in Dictionary where r.Key.Context == null select r;
            else
                executeaction =
                    from r in Dictionary where r.Key.Context != null && r.Key.Context.Equals(context) select r;

            // OfType tests each delegate with variance, so an Action<object> handler also runs for
            // a string message, while handlers for other types are skipped.
            foreach (var action in executeaction.Select(x => x.Value).OfType<Action<T>>())
            {
                action(message);
            }
        }

        protected class MessengerKey
        {
            public MessengerKey(object recipient, object context, Type tipo)
            {
                Recipient = recipient;
                Context = context;
                Tipo = tipo;
            }

            public object Recipient { get; private set; }
            public object Context { get; private set; }
            public Type Tipo { get; private set; }

            protected bool Equals(MessengerKey other)
            {
                return Equals(Recipient, other.Recipient) && Equals(Context, other.Context) && Equals(Tipo, other.Tipo);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((MessengerKey)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return ((Recipient != null ? Recipient.GetHashCode() : 0) * 397) ^ (Context != null ? Context.GetHashCode() : 0);
                }
            }
        }
    }
}
