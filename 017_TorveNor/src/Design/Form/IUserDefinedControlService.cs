/*
 * Declares a WCF service contract for user-defined controls inside a form session. Each operation
 * takes an authenticated user context and a form session info id, and names the control by its id.
 * The operations return child info for child providers and list containers, or add, remove and
 * read the rows of a data repeater.
 */
using TorveNor.ComponentData;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
namespace TorveNor.Design.Form
{
    [ServiceContract]
    public interface IUserDefinedControlService : IAuthenticatedService
    {   
        [OperationContract]
        RuntimeChildrenProviderChildInfoWrapper GetChildInfos(AbstractUserContext userContext, string formSessionInfoId, string controlId);

        [OperationContract]
        UserControlListContainerChildInfo[] GetUserControlListContainerChildInfo(AbstractUserContext userContext, string formSessionInfoId, string controlId);

        [OperationContract]
        EventsAndDataReturn AddDataToDataRepeater(AbstractUserContext userContext, String formSessionInfoId, String componentId);

        /// <summary>
        /// Returns nothing, and the row to remove is named by its row id within the given repeater
        /// component.
        /// </summary>
        [OperationContract]
        void RemoveDataForDataRepeater(AbstractUserContext userContext, String formSessionInfoId, String componentId, String rowId);

        [OperationContract]
        RuntimeChildrenProviderChildInfoWrapper GetDataRepeaterRowInfo(AbstractUserContext userContext, string formSessionInfoId, string dataRepeaterControlId, string rowid);

        /// <summary>
        /// Returns the repeater's row data as data pairs rather than as child info.
        /// </summary>
        [OperationContract]
        DataPair[] GetDataRepeaterRowsData(AbstractUserContext userContext, string formSessionInfoId, string dataRepeaterControlId);
    }
}
