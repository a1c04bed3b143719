using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.NativeMobilePortal
{
    /// <summary>
    /// WCF contract for the native mobile portal. Every call after login takes the returned session
    /// context.
    /// </summary>
    [ServiceContract]
    public interface INativePortalService
    {
        /// <summary>
        /// Log's in a user via the authentication services
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        [OperationContract]
        SessionUserContext LoginUser(string userid, string password);

        /// <summary>
        /// Log's out the user using the authentication services
        /// </summary>
        /// <param name="context"></param>
        [OperationContract]
        void LogoutUser(SessionUserContext context);

        /// <summary>
        /// Gets the categorized workflow catalog items the users has permissions to 
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        WorkflowCatalogCategory[] GetWorkflowCatalog(SessionUserContext userContext);

        /// <summary>
        /// Returns the user's workflow tasks.
        /// </summary>
        [OperationContract]
        WorkflowTask[] GetWorkflowTasks(SessionUserContext userContext);

        /// <summary>
        /// Top-level folders for the session user.
        /// </summary>
        [OperationContract]
        NativePortalFolder[] GetRootFolders(SessionUserContext userContext);

        /// <summary>
        /// Children of the given folder.
        /// </summary>
        [OperationContract]
        NativePortalFolder[] GetSubFolders(SessionUserContext userContext, string forFolderId);
    }
}
