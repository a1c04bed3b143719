using TorveNor.Data.Metadata.Providers.MSSQL.Design;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Service.EnumTypes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Utilities.EasyService;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Used as the default type for properties of Entity search type
    /// </summary>
    public class DefaultEntitySearchFilter : IEntitySearchFilter
    {

    }

    /// <summary>
    /// Used as the base class for the Folder Entity Type
    /// The Entity Class Attribute of a FolderEntityType will inherit from this
    /// </summary>
    public class BaseFolderSearchFilter : DefaultEntitySearchFilter
    {

    }

    /// <summary>
    /// Used as the default type for properties of LocalGroup search type
    /// </summary>
    public class LocalGroupFilter : IEntitySearchFilter
    {

    }

    /// <summary>
    /// Used as the default type for properties of HostingAccount search type
    /// </summary>
    public class HostingAccountFilter : IEntitySearchFilter
    {

    }

    /// <summary>
    /// Used as the default type for properties of SystemAccount search type
    /// </summary>
    public class SystemAccountFilter : IEntitySearchFilter
    {

    }

    /// <summary>
    /// Empty marker type; any search logic keyed on it is found by the type alone, not by members.
    /// </summary>
    public class ServiceCatalogFolderBehaviorFilter : IEntitySearchFilter
    {

    }

    public class EnumTypesFilter : IEntitySearchFilter
    {

    }
    /// <summary>
    /// Abstract, ORM base and extension entity types each get their own marker so a search can
    /// narrow to one of these groups.
    /// </summary>
    public class AbstractEntityTypesFilter : IEntitySearchFilter
    {

    }

    public class BaseORMEntityTypesFilter : IEntitySearchFilter
    {

    }

    public class AbstractEntityExtensionTypesFilter : IEntitySearchFilter
    {

    }

    /// <summary>
    /// Marker for behaviours that take part in process folder handling.
    /// </summary>
    public class ProcessFolderAwareFlowBehaviorFilter : IEntitySearchFilter
    {
    }

}
