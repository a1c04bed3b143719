using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using TorveNor.SL;

namespace TorveNor.Utilities.Messaging
{
    /// <summary>
    /// Represents a message distribution and delivery mechanism.
    /// </summary>
    sealed class NotificationBus
        : INotificationBus
    {
        #region Fields and properties

        /// <summary>
        /// Registrations are keyed by the exact message type they were added for; Send collects
        /// them for a message's type through Extenders.DigChildren.
        /// </summary>
        private Dictionary<Type, List<IPredicateWrapper>> filters;
        private Dictionary<Type, List<IActionWrapper>> listeners;
        private Dictionary<Type, List<IFunctionWrapper>> converters;

        private static Log log = new Log("Notifications");

        #endregion

        #region Private methods

        /// <summary>
        /// Sender-thread listeners run first, inline and unguarded, so an exception from one stops
        /// delivery to every listener after it.
        /// </summary>
        private void SendMessageSync(object messageToSend, List<IActionWrapper> listeners)
        {
            if (listeners == null)
                return;
            foreach (var listener in listeners.Where(l => l.ThreadOption == MessageThreadOption.SenderThread))
                listener.Execute(messageToSend);
            // Only UI and background listeners remain; the rest of this method never sees
            // sender-thread listeners.
            listeners = listeners.Where(l => l.ThreadOption != MessageThreadOption.SenderThread).ToList();
            // Off the UI thread, a UI-thread listener waits on the UI thread through
            // SyncUtility.Send. Running the loop on a new thread keeps that wait from blocking the
            // UI thread itself. The recursive call runs no sender-thread listeners again because
            // the list was already narrowed.
            if (SilverDispatcher.IsOnUIThread)
            {
                var thread = new Thread(_ => SendMessageSync(messageToSend, listeners)) { Name = "NotificationBus message dispatcher thread" };
                thread.Start();
            }
            else
                foreach (var listener in listeners)
                    try
                    {
                        // One failing listener is logged and skipped so the rest still get the
                        // message.
                        listener.Execute(messageToSend);
                    }
                    catch (Exception ex)
                    {
                        log.LogException(this, ex);
                    }
        }

        #endregion

        /// <summary>
        /// Creates new instance of NotificationBus calss.
        /// </summary>
        public NotificationBus()
        {
            // Repository-created buses overwrite this generated id with the requested bus id.
            Id = Guid.NewGuid().ToString();
            filters = new Dictionary<Type, List<IPredicateWrapper>>();
            listeners = new Dictionary<Type, List<IActionWrapper>>();
            converters = new Dictionary<Type, List<IFunctionWrapper>>();
        }

        #region Public methods
        /// <summary>
        /// Returns bus id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Adds new message listener.
        /// </summary>
        /// <typeparam name="T">The type of message to listen.</typeparam>
        /// <param name="callback">Callback to invoke when message is sent.</param>
        /// <param name="threadOption">Callback to be invoked in UI or background thread.</param>
        /// <returns>Returns new listener ID.</returns>
        public string AddListener<T>(Action<T> callback, MessageThreadOption threadOption)
        {
            return AddListener<T>(callback, null, threadOption);
        }

        /// <summary>
        /// Adds new message filter.
        /// </summary>
        /// <typeparam name="T">The type of message to filter.</typeparam>
        /// <param name="filter">Filter predicate.</param>
        /// <param name="threadOption">Callback to be invoked in UI or background thread.</param>
        /// <returns>Returns new filter ID.</returns>
        public string AddFilter<T>(Predicate<T> filter, MessageThreadOption threadOption)
        {
            var wrapper = new PredicateWrapper<T>(filter, threadOption);
            List<IPredicateWrapper> wrappers;
            // The first registration for a type creates its list; later ones append, so each
            // filter gets its own id even for the same delegate.
            if (filters.ContainsKey(typeof(T)))
                wrappers = filters[typeof(T)];
            else
                filters[typeof(T)] = wrappers = new List<IPredicateWrapper>();
            wrappers.Add(wrapper);
            return wrapper.Id;
        }

        /// <summary>
        /// Removes existing message filter.
        /// </summary>
        /// <typeparam name="T">The type of message filtered.</typeparam>
        /// <param name="filterId">Filter ID to remove.</param>
        public void RemoveFilter<T>(string filterId)
        {
            if (!filters.ContainsKey(typeof(T)))
                return;
            // An unknown id removes nothing. Unlike listener removal, an emptied list stays, so
            // this bus is never dropped from the repository by filter removal.
            filters[typeof(T)].RemoveAll(pw => pw.Id == filterId);
        }

        /// <summary>
        /// Removes existing message filter.
        /// </summary>
        /// <param name="filterId">Filter ID to remove.</param>
        public void RemoveFilter(string filterId)
        {
            // Searches every message type, for callers that no longer know the type.
            foreach (var list in filters.Values)
            {
                list.RemoveAll(pw => pw.Id == filterId);
            }
        }

        /// <summary>
        /// Converters are keyed by source type. In Send, a message with converters is replaced by
        /// their outputs and is not delivered itself.
        /// </summary>
        public string AddConverter<TSource, TTarget>(Func<TSource, TTarget> converter, MessageThreadOption threadOption)
        {
            var wrapper = new FunctionWrapper<TSource, TTarget>(converter, threadOption);
            List<IFunctionWrapper> wrappers;
            if (converters.ContainsKey(typeof(TSource)))
                wrappers = converters[typeof(TSource)];
            else
                converters[typeof(TSource)] = wrappers = new List<IFunctionWrapper>();
            wrappers.Add(wrapper);
            return wrapper.Id;
        }

        public void RemoveConverter<TSource>(string converterId)
        {
            if (!converters.ContainsKey(typeof(TSource)))
                return;
            converters[typeof(TSource)].RemoveAll(cw => cw.Id == converterId);
        }

        /// <summary>
        /// Emptied lists are kept, so the converters dictionary never shrinks here.
        /// </summary>
        public void RemoveConverter(string converterId)
        {
            foreach (var list in converters.Values)
            {
                list.RemoveAll(cw => cw.Id == converterId);
            }
        }
        #endregion
        /// <summary>
        /// Adds new message listener.
        /// </summary>
        /// <typeparam name="T">The type of message to listen.</typeparam>
        /// <param name="callback">Callback to invoke when message is sent.</param>
        /// <param name="filter">Optional filter for message matching.</param>
        /// <param name="threadOption">Callback to be invoked in UI or background thread.</param>
        /// <returns>Returns new listener ID.</returns>
        public string AddListener<T>(Action<T> callback, Predicate<T> filter, MessageThreadOption threadOption)
        {
            var wrapper = new ActionWrapper<T>(callback, filter, threadOption);
            List<IActionWrapper> wrappers;
            if (listeners.ContainsKey(typeof(T)))
                wrappers = listeners[typeof(T)];
            else
                listeners[typeof(T)] = wrappers = new List<IActionWrapper>();
            wrappers.Add(wrapper);
            return wrapper.Id;
        }

        /// <summary>
        /// Removes existing message listener.
        /// </summary>
        /// <typeparam name="T">The type of message listened.</typeparam>
        /// <param name="listenerId">Listener ID to delte.</param>
        public void RemoveListener<T>(string listenerId)
        {
            Type key = typeof(T);
            if (!listeners.ContainsKey(key))
                return;
            List<IActionWrapper> list = listeners[key];
            list.RemoveAll(lw => lw.Id == listenerId);
            // Dropping empty keys lets listeners.Count reach zero, which TestBusRemoval needs.
            if (list.Count == 0)
                listeners.Remove(key);
            TestBusRemoval();
        }

        /// <summary>
        /// Removes existing message listener.
        /// </summary>
        /// <param name="listenerId">Listener ID to delte.</param>
        public void RemoveListener(string listenerId)
        {
            // Keys are copied first because entries are removed while iterating.
            foreach (Type key in listeners.Keys.ToArray())
            {
                List<IActionWrapper> list = listeners[key];
                list.RemoveAll(lw => lw.Id == listenerId);
                if (list.Count == 0)
                    listeners.Remove(key);
            }
            TestBusRemoval();
        }

        private void TestBusRemoval()
        {
            // The filters and converters dictionaries count keys, not entries, and their keys are
            // never removed here. So a bus that ever had a filter or converter is never removed.
            if (filters.Count == 0 && converters.Count == 0 && listeners.Count == 0)
            {
                NotificationBusRepository.RemoveBus(this);
            }
        }

        /// <summary>
        /// Send a messagle to all registered listeners.
        /// </summary>
        /// <param name="message">Messsage being sends.</param>
        public void Send(object message)
        {
            if (message == null)
                return;
            List<object> messages = new List<object>();
            var inputConverters = GetStuff(converters, message.GetType());
            // No converter means the original message passes through. With converters, each output
            // becomes a separate message, e.g. two converters yield two messages. A converter that
            // throws is logged and contributes nothing.
            if (inputConverters == null || inputConverters.Count == 0)
                messages.Add(message);
            else
                foreach (var converter in inputConverters)
                {
                    try
                    {
                        messages.Add(converter.Execute(message));
                    }
                    catch (Exception ex)
                    {
                        log.LogException(this, ex);
                    }
                }
            List<object> realMessages = new List<object>();
            foreach (var messageToProcess in messages)
            {
                // A converter may return null; such output is dropped.
                if (messageToProcess == null)
                    continue;
                var inputFilters = GetStuff(filters, messageToProcess.GetType());
                bool resultStatus = true;
                if (inputFilters != null && inputFilters.Count > 0)
                {
                    foreach (var filter in inputFilters)
                    {
                        try
                        {
                            // All filters for the type must accept the message; the first
                            // rejection stops checking. A filter that throws is logged and treated
                            // as not rejecting.
                            if (!filter.Execute(messageToProcess))
                            {
                                resultStatus = false;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.LogException(this, ex);
                        }
                    }
                }
                if (resultStatus)
                    realMessages.Add(messageToProcess);
            }
            foreach (var realMessage in realMessages)
            {
                if (realMessage == null)
                    continue;
                // Listeners are looked up by the converted message's runtime type, not the
                // original's.
                var inputListeners = GetStuff(listeners, realMessage.GetType());
                if (inputListeners == null || inputListeners.Count == 0)
                    continue;
                SendMessageSync(realMessage, inputListeners);
            }
        }

        private static List<T> GetStuff<T>(Dictionary<Type, List<T>> container, Type key)
        {
            List<T> result = new List<T>();
            // Results follow the type order from DigChildren. An empty list, never null, is
            // returned when nothing matches.
            foreach (Type type in Extenders.DigChildren(key))
                if (container.ContainsKey(type))
                    result.AddRange(container[type]);
            return result;
        }
    }
}
