/*
 * A message bus with an id. Filters, converters and listeners are added per message type, and each
 * add returns a string id that the matching remove call takes. Every add also takes a
 * MessageThreadOption, and Send publishes an object message.
 */
using System;

namespace TorveNor.Utilities.Messaging
{
    public interface INotificationBus
    {
        string Id { get; }

        string AddFilter<T>(Predicate<T> filter, MessageThreadOption threadOption);
        void RemoveFilter<T>(string filterId);
        void RemoveFilter(string filterId);

        string AddConverter<TSource, TTarget>(Func<TSource, TTarget> converter, MessageThreadOption threadOption);
        void RemoveConverter<TSource>(string converterId);
        void RemoveConverter(string converterId);

        string AddListener<T>(Action<T> callback, Predicate<T> filter, MessageThreadOption threadOption);
        string AddListener<T>(Action<T> callback, MessageThreadOption threadOption);
        void RemoveListener<T>(string listenerId);
        void RemoveListener(string listenerId);

        void Send(object message);
    }
}
