using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    public class DatabaseViewDefinition : AbstractFolderEntity
    {
    }
}
