using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Maps the Message Type to the delegate used to handle the message.
    /// </summary>
    public class MessageHandlerMap
    {
        /// <summary>
        /// Returns null for an unregistered type instead of throwing.
        /// </summary>
        public MessageHandlerDelegate this[MessageTypes id]
        {
            get { return _map.ContainsKey(id) ? _map[id] : null; }
        }

        /// <summary>
        /// Throws if a handler is already registered for this type, so only one handler is allowed
        /// per type.
        /// </summary>
        public void Add(MessageTypes id, MessageHandlerDelegate handler)
            => _map.Add(id, handler);

        public void Remove(MessageTypes id)
            => _map.Remove(id);

        readonly Dictionary<MessageTypes, MessageHandlerDelegate> _map =
            new Dictionary<MessageTypes, MessageHandlerDelegate>();
    }
}
