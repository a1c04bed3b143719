/*
 * Contract for a message bus identified by Id. Filters, converters and listeners are registered
 * per message type together with a MessageThreadOption, and each Add call returns a string id. The
 * matching Remove overloads take that id, with or without the type argument. Send accepts any
 * object as the message.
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
