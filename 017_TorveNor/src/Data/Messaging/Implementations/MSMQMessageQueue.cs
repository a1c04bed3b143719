/*
 * Declares an internal class whose only member is an empty constructor.
 */
using System.Collections.Concurrent;

namespace TorveNor.Data.Messaging.Implementations
{
    class MSMQMessageQueue
    {
        public MSMQMessageQueue()
        {
            
        }
        
    }
}
