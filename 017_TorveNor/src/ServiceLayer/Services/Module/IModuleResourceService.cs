using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Module
{
    /// <summary>
    /// WCF contract for module resources.
    /// </summary>
    [ServiceContract]
    public interface IModuleResourceService
    {
        /// <summary>
        /// Returns a dependency tree rooted at the given entity.
        /// </summary>
        [OperationContract]
        ModuleResourceNode GetDependencies(AbstractUserContext userContext, string entityType, string entityId);
    }

    /// <summary>
    /// Indicates the type of this node (the source, the ins or the outs)
    /// </summary>
    public enum ModuleResourceNodeType
    {
        /// <summary>
        /// The entity that was queried.
        /// </summary>
        Main,
        /// <summary>
        /// Incoming dependency.
        /// </summary>
        From,
        /// <summary>
        /// Outgoing dependency.
        /// </summary>
        To
    }
}
