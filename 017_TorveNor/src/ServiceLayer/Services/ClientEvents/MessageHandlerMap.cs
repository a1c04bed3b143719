/*
 * Maps message types to handler delegates. Lookups for unregistered types return null instead of
 * throwing.
 */
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class MessageHandlerMap
    {
        public MessageHandlerDelegate this[MessageTypes id]
        {
            get
            {
                if (!_map.ContainsKey(id))
                {
                    return null;
                }

                return _map[id];
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a handler for this type is already
        /// registered.
        /// </summary>
        public void Add(MessageTypes id, MessageHandlerDelegate handler)
        {
            _map.Add(id, handler);
        }

        /// <summary>
        /// Removing a type that is not registered does nothing.
        /// </summary>
        public void Remove(MessageTypes id)
        {
            _map.Remove(id);
        }

        private readonly Dictionary<MessageTypes, MessageHandlerDelegate> _map = new Dictionary<MessageTypes, MessageHandlerDelegate>();
    }
}
