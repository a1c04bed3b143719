using TorveNor;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.Messaging
{
}
