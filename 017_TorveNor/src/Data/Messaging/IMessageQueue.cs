using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Messaging;

namespace TorveNor.Data.Messaging
{
}
