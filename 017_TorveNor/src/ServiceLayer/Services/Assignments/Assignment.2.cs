using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public class Assignment : AbstractFolderEntity
    {
    }
}
