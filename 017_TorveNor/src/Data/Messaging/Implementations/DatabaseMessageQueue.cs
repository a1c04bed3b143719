/*
 * Declares an internal class with no members and no base types.
 */
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Data.Messaging.Implementations
{
    class DatabaseMessageQueue  
    {
    }
}
