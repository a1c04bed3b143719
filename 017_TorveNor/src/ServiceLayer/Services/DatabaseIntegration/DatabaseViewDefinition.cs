using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// A view of an integrated database; only read steps are offered for it.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class DatabaseViewDefinition : BaseDatabaseTableDefinition
    {
    }
}
