/*
 * Maps each message type to one handler delegate. The indexer returns null for a type with no
 * handler instead of throwing, and Add throws for a type that already has a handler, because
 * Dictionary.Add rejects duplicate keys.
 */
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class MessageHandlerMap
    {
        private readonly Dictionary<MessageTypes, MessageHandlerDelegate> _map = new Dictionary<MessageTypes, MessageHandlerDelegate>();

        public MessageHandlerDelegate this[MessageTypes id]
        {
            get
            {
                return (_map.ContainsKey(id)) ? _map[id] : (null);
            }
        }

        public void Add(MessageTypes id, MessageHandlerDelegate handler)
        {
            _map.Add(id, handler);
        }

        public void Remove(MessageTypes id)
        {
            _map.Remove(id);
        }
    }
}
