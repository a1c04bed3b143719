using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IInitializableService
    {
    }
}
