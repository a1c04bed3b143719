using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.RootNodes
{
    public class RootNodeFolder : AbstractEntity
    {
    }
}
