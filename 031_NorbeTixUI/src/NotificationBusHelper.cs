/*
 * Ties notification-bus subscriptions to UI elements. AddListener wraps the callback in a
 * CallbackProxy and gives the bus a lambda that reaches the proxy only through a WeakReference.
 * The proxy is held strongly by a ProxyStorage entry in a list attached to the element, so it
 * lives as long as the element keeps that list. RemoveListeners walks that list, unsubscribes each
 * id from its own bus, and detaches the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor.Utilities.Messaging;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI
{
    /// <summary>
    /// Holds the two attached properties. ActionProxies carries the element's subscription list;
    /// HasRegisteredNotifications is kept in step with it by the change callback.
    /// </summary>
    class NotificationBusHelper : DependencyObject
    {
        internal static readonly DependencyProperty ActionProxiesProperty = DependencyProperty.RegisterAttached(
            "ActionProxies",
            typeof(List<ProxyStorage>),
            typeof(NotificationBusHelper),
            new PropertyMetadata(null, HandleActionProxiesChanged));
        internal static List<ProxyStorage> GetActionProxies(DependencyObject d)
        {
            return (List<ProxyStorage>)d.GetValue(ActionProxiesProperty);
        }
        internal static void SetActionProxies(DependencyObject d, List<ProxyStorage> value)
        {
            d.SetValue(ActionProxiesProperty, value);
        }
        private static void HandleActionProxiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A non-null list marks the element as registered. Setting the list to null, as
            // RemoveListeners does, clears the mark.
            SetHasRegisteredNotifications(d, e.NewValue != null);
        }

        internal static readonly DependencyProperty HasRegisteredNotificationsProperty = DependencyProperty.RegisterAttached(
            "HasRegisteredNotifications",
            typeof(bool),
            typeof(NotificationBusHelper),
            new PropertyMetadata(false));
        internal static bool GetHasRegisteredNotifications(DependencyObject d)
        {
            return (bool)d.GetValue(HasRegisteredNotificationsProperty);
        }
        internal static void SetHasRegisteredNotifications(DependencyObject d, bool value)
        {
            d.SetValue(HasRegisteredNotificationsProperty, value);
        }

    }

    public static class NotificationBusUtils
    {
        // To prevent memory leaks, we need strong references here to prevent them from getting GC'd
        private static Dictionary<string, WeakReference> weakHandlers = new Dictionary<string, WeakReference>();
        /// <summary>
        /// Subscribes a listening callback method to a bus for receiving messages, and then stores the generated ID in the
        /// weak reference dictionary.
        /// </summary>
        /// <typeparam name="T">Message type</typeparam>
        public static string AddListener<T>(this FrameworkElement element, string bus, Action<T> callback)
        {
            return element.AddListener(bus, callback, MessageThreadOption.SenderThread);
        }
        public static string AddListener<T>(this FrameworkElement element, string bus, Action<T> callback, MessageThreadOption threadOption)
        {
            // The cast picks the UIElement overload. Without it, overload resolution would choose
            // this FrameworkElement method again and recurse.
            return ((UIElement)element).AddListener(bus, callback, threadOption);
        }
        // UIElement isn't really adequate in silverlight. collapsed elements aren't unloaded in SL using OnFinishedRenderingSubTree
        public static string AddListener<T>(this UIElement element, string bus, Action<T> callback)
        {
            return element.AddListener(bus, callback, MessageThreadOption.SenderThread);
        }
        public static string AddListener<T>(this UIElement element, string bus, Action<T> callback, MessageThreadOption threadOption)
        {
            // A null element gets no subscription and returns a null id.
            if (element == null)
                return null;
            CallbackProxy<T> proxy = new CallbackProxy<T>(callback);
            // Only this weak reference goes into the bus lambda. Once the element's list drops the
            // proxy and it is collected, the lambda finds a null target and does nothing.
            WeakReference weakReference = new WeakReference(proxy);
            string id = null;

            id = NotificationBusRepository.GetBus(bus).AddListener<T>(t =>
            {
                CallbackProxy<T> cbProxy = weakReference.Target as CallbackProxy<T>;
                if (cbProxy != null)
                {
                    // A throwing handler is shown in an error popup instead of propagating back
                    // into the bus.
                    try
                    {
                        cbProxy.Execute(t);
                    }
                    catch (Exception e)
                    {
                        SilverErrorPopup.ShowException("Message Handler Error",
                            "There was an error while executing a notification message handler.", e);
                    }

                }
            }, threadOption);

            // Nothing is stored when the bus returns a null id, so the proxy then has no strong
            // reference from this code.
            if (id != null)
            {
                // Add id to the collection so we can remove the listener from the bus when the UI goes away
                ProxyStorage storage = new ProxyStorage(id, bus, proxy);
                List<ProxyStorage> storages = new List<ProxyStorage>();
                // The first subscription on an element attaches the new list, which also flips
                // HasRegisteredNotifications to true. Later ones append to the list already
                // attached, and the newly allocated list is unused.
                if (NotificationBusHelper.GetHasRegisteredNotifications(element) == false)
                {
                    NotificationBusHelper.SetActionProxies(element, storages);
                }
                else
                {
                    storages = NotificationBusHelper.GetActionProxies(element);
                }
                storages.Add(storage);

                // The check avoids the exception Dictionary.Add throws on a repeated id.
                if (weakHandlers.ContainsKey(id) == false)
                    weakHandlers.Add(id, weakReference);
            }

            // Id and Bus are set after subscribing because the id only exists once the bus returns
            // it; a failed subscription leaves Id null.
            proxy.Id = id;
            proxy.Bus = bus;
            return id;
        }

        public static void RemoveListeners(this UIElement element)
        {
            if (element == null)
                return;
            if (NotificationBusHelper.GetHasRegisteredNotifications(element))
            {
                List<ProxyStorage> storages = NotificationBusHelper.GetActionProxies(element);
                if (storages != null)
                {
                    foreach (ProxyStorage storageItem in storages)
                    {
                        string id = storageItem.Id;

                        if (id != null)
                        {
                            // Each entry is removed from the bus it was added to, since one
                            // element can listen on several buses.
                            NotificationBusRepository.GetBus(storageItem.Bus).RemoveListener(id);

                            if (weakHandlers.ContainsKey(id))
                                weakHandlers.Remove(id);
                        }
                    }
                    storages.Clear();
                }
                // Setting null also resets HasRegisteredNotifications, so the next AddListener
                // starts a fresh list.
                NotificationBusHelper.SetActionProxies(element, null);
            }
        }

        public static bool HasRegisteredListeners(this UIElement element)
        {
            if (element == null) return false;
            return NotificationBusHelper.GetHasRegisteredNotifications(element);
        }
    }

    /// <summary>
    /// A non-generic view of CallbackProxy, so ProxyStorage can hold proxies of any message type.
    /// </summary>
    public interface ICallbackProxy
    {
        void Execute(object args);
        Type MessageType { get; }
        string Id { get; set; }
        string Bus { get; set; }
    }

    public class CallbackProxy<T> : ICallbackProxy
    {
        private Action<T> handler;

        private string id;
        private string bus;

        public CallbackProxy(Action<T> handler)
        {
            this.handler = handler;
        }

        public void Execute(T args)
        {
            // A null handler makes Execute a no-op.
            if (handler != null)
                handler(args);
        }

        Type ICallbackProxy.MessageType
        {
            get
            {
                return typeof(T);
            }
        }

        void ICallbackProxy.Execute(object args)
        {
            // The object is cast to T; a message of another type throws InvalidCastException.
            this.Execute((T)args);
        }

        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Bus
        {
            get { return this.bus; }
            set { this.bus = value; }
        }
    }

    /// <summary>
    /// One record per subscription: the bus id, the bus name and the proxy. Holding the proxy here
    /// is what keeps it from being collected while the element keeps its list.
    /// </summary>
    internal sealed class ProxyStorage
    {
        private string id;

        public ProxyStorage(string id, string bus, ICallbackProxy actionProxy)
        {
            this.Id = id;
            this.Bus = bus;
            this.ActionProxy = actionProxy;
        }

        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        private string bus;

        public string Bus
        {
            get { return this.bus; }
            set { this.bus = value; }
        }

        private ICallbackProxy actionProxy;

        public ICallbackProxy ActionProxy
        {
            get { return this.actionProxy; }
            set { this.actionProxy = value; }
        }
    }
}
