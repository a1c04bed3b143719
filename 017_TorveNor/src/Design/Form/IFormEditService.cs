/*
 * Declares the WCF toolbox and property-editing operations for a form designer session, on top of
 * IAuthenticatedService.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// The form designer's edit service: the toolbox of a designer session and the editing of
    /// objects in the property editor.
    /// </summary>
    [ServiceContract]
    public interface IFormEditService : IAuthenticatedService
    {
        /// <summary>
        /// The session ID comes after the nodes here, the reverse of
        /// IFormDesignerService.GetToolboxCategories.
        /// </summary>
        [OperationContract]
        string[] GetToolboxCategories(AbstractUserContext context, string[] nodes, string formDesignerSessionInfoId);

        [OperationContract]
        FormToolboxInformation[] GetToolboxInformation(AbstractUserContext context, string[] nodes, string sessionId);

        /// <summary>
        /// Searches are capped by an int maxRecords, while GetToolboxRecentSteps takes its limit as
        /// a byte, so from 0 to 255.
        /// </summary>
        [OperationContract]
        FormToolboxInformation[] SearchToolboxInformation(AbstractUserContext context, string searchString, int maxRecords, string sessionId);

        [OperationContract]
        FormToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext context, string sessionId);

        [OperationContract]
        FormToolboxInformation[] GetToolboxRecentSteps(AbstractUserContext context, string sessionId, byte limit);

        /// <summary>
        /// Editing takes two calls: GetEditObjectContext returns a string context for a DataPair,
        /// and GetEditedObject takes a string registration ID and returns a DataPair.
        /// </summary>
        [OperationContract]
        string GetEditObjectContext(AbstractUserContext userContext, DataPair dataPair);

        [OperationContract]
        DataPair GetEditedObject(AbstractUserContext userContext, string contextProviderRegistrationId);
    }
}
