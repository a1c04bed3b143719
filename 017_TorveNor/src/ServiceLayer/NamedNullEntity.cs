using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
    public class NamedNullEntity
    {
    }
}
