/*
 * Sends the user's response to a common action on an entity to the remote common action service.
 * Every public method goes through Call, which builds the operation URL and a fixed parameter list
 * (user context, action unique name and entity id, plus one optional named value) and hands them
 * to RestServiceHelper.Call. The methods differ only in the operation name, the name of the value
 * parameter and the result type. All except the download and display methods discard the reply.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Actions.Common
{
    /// <summary>
    /// REST client for the common action service: each method posts the action's unique name, the
    /// entity's id and the value the user gave to "/API/CommonActionService/JS/&lt;Operation&gt;"
    /// under ServiceBaseUrl.
    /// </summary>
    public class CommonActionServiceClient : BaseAuthenticatedRestServiceClient
    {
        /// <summary>
        /// Uses DefaultServiceBaseUrl, taken from the base client, as the base URL.
        /// </summary>
        public CommonActionServiceClient() : this(DefaultServiceBaseUrl)
        {
        }

        /// <summary>
        /// The URL is handed to the base client, and Call appends each operation path to
        /// ServiceBaseUrl.
        /// </summary>
        public CommonActionServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Builds the request in a fixed order: userContext, actionUniqueName and entityID, then
        /// the value under valueName. For ProcessIntAction with 5, the URL ends in
        /// "/API/CommonActionService/JS/ProcessIntAction" and the fourth parameter is "value" = 5.
        /// T is the type that RestServiceHelper.Call reads the reply as.
        /// </summary>
        private T Call<T>(string operation, AbstractUserContext userContext, string actionUniqueName, string entityID, string valueName = null, object value = null)
        {
            string url = ServiceBaseUrl + "/API/CommonActionService/JS/" + operation;
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("actionUniqueName", actionUniqueName));
            parameters.Add(new RestParameter("entityID", entityID));
            // The extra parameter depends only on valueName, not on value. A named null, such as a
            // null text or a null decimal?, is still sent, while the operations that pass no name
            // send just three parameters.
            if (valueName != null)
                parameters.Add(new RestParameter(valueName, value));
            return RestServiceHelper.Call<T>(url, parameters.ToArray());
        }

        /// <summary>
        /// Text-style operations send their input under "text". The typed ones (int, decimal,
        /// DateTime, TimeSpan, bool, file and title data) send it under "value".
        /// </summary>
        public void ProcessTextAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text) { Call<object>("ProcessTextAction", userContext, actionUniqueName, entityID, "text", text); }
        public void ProcessIntAction(AbstractUserContext userContext, string actionUniqueName, string entityID, int value) { Call<object>("ProcessIntAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityID, decimal value) { Call<object>("ProcessDecimalAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessNullableDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityID, decimal? value) { Call<object>("ProcessNullableDecimalAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessDateTimeAction(AbstractUserContext userContext, string actionUniqueName, string entityID, DateTime value) { Call<object>("ProcessDateTimeAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessTimespanAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TimeSpan value) { Call<object>("ProcessTimespanAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessBoolAction(AbstractUserContext userContext, string actionUniqueName, string entityID, bool value) { Call<object>("ProcessBoolAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID, FileData value) { Call<object>("ProcessFileAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessTitleAndDescriptionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TitleAndDescription value) { Call<object>("ProcessTitleAndDescriptionAction", userContext, actionUniqueName, entityID, "value", value); }
        public void ProcessTitleDescriptionAndFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TitleDescriptionAndFile value) { Call<object>("ProcessTitleDescriptionAndFileAction", userContext, actionUniqueName, entityID, "value", value); }
        /// <summary>
        /// Simple and confirm actions carry no value, only the action name and entity id.
        /// </summary>
        public void ProcessSimpleAction(AbstractUserContext userContext, string actionUniqueName, string entityID) { Call<object>("ProcessSimpleAction", userContext, actionUniqueName, entityID); }
        public void ProcessConfirmAction(AbstractUserContext userContext, string actionUniqueName, string entityID) { Call<object>("ProcessConfirmAction", userContext, actionUniqueName, entityID); }
        /// <summary>
        /// Approve and reject send their text under "text", in the same way as ProcessTextAction.
        /// </summary>
        public void ProcessApproveAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text) { Call<object>("ProcessApproveAction", userContext, actionUniqueName, entityID, "text", text); }
        public void ProcessRejectAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text) { Call<object>("ProcessRejectAction", userContext, actionUniqueName, entityID, "text", text); }
        /// <summary>
        /// Single selections send one id under "idOfSelection". The multi-selection and list edit
        /// send string arrays under "idsOfSelection" and "list".
        /// </summary>
        public void ProcessMakeSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string idOfSelection) { Call<object>("ProcessMakeSelectionAction", userContext, actionUniqueName, entityID, "idOfSelection", idOfSelection); }
        public void ProcessMakeSelectionSearchAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string idOfSelection) { Call<object>("ProcessMakeSelectionSearchAction", userContext, actionUniqueName, entityID, "idOfSelection", idOfSelection); }
        public void ProcessMakeMultiSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] idsOfSelection) { Call<object>("ProcessMakeMultiSelectionAction", userContext, actionUniqueName, entityID, "idsOfSelection", idsOfSelection); }
        public void ProcessEditListAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] list) { Call<object>("ProcessEditListAction", userContext, actionUniqueName, entityID, "list", list); }
        /// <summary>
        /// Together with ProcessDisplayMethodReturnAction, this is the only method that returns the
        /// reply: file data here and a string there.
        /// </summary>
        public FileData ProcessDownloadFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID) { return Call<FileData>("ProcessDownloadFileAction", userContext, actionUniqueName, entityID); }
        public string ProcessDisplayMethodReturnAction(AbstractUserContext userContext, string actionUniqueName, string entityID) { return Call<string>("ProcessDisplayMethodReturnAction", userContext, actionUniqueName, entityID); }
        /// <summary>
        /// Posts to DeleteEntityAction with no value parameter, like the simple action.
        /// </summary>
        public void DeleteEntityAction(AbstractUserContext userContext, string actionUniqueName, string entityID) { Call<object>("DeleteEntityAction", userContext, actionUniqueName, entityID); }
    }
}
