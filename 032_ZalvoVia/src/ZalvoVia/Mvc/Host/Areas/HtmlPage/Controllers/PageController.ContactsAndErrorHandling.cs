/*
 * Controller actions that serve HTML page fragments and JSON for contact lists, log output,
 * flow-fed combo lists, error pages and folder-based views. The contact actions share one pattern:
 * blank inputs are guarded first, and only then is the matching service from ServiceHolder called
 * with the current user context. Error handling runs in two forms. CommonErrorPage logs an
 * exception, picks a message and an HTTP status, and renders a full view, while AjaxErrorHandling
 * returns a script snippet that opens a client dialog. The folder, action-bar and property-grid
 * actions all start from folder view data cached per session under a folder id.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers {
    using global::ZalvoVia.Mvc.Host.Controllers;
    using global::ZalvoVia.Mvc.Host.Helpers;
    using global::ZalvoVia.Mvc.Host.Models;
    using global::ZalvoVia.Mvc.Host.Models.PropertyGrid;
    using global::ZalvoVia.Security;
    using TorveNor;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.Flow.Service.Execution;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Report.Service.Comunication;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Services.Logging;
    using TorveNor.ServiceLayer.Services.Organization;
    using TorveNor.ServiceLayer.Services.Support;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;

    public partial class PageController : DecisionsController
    {
        #region Phone-List-Details

        /// <summary>
        /// Both arguments must be non-blank, otherwise the JSON body is null rather than an empty
        /// array. Convert.ToBoolean accepts "true" or "false" in any letter case and throws
        /// FormatException for other text, so the client must send one of those two words.
        /// </summary>
        public JsonResult GetPhoneList(string referenceId, string isReadonlyMode)
        {
            Phone[] result = null;
            if (!string.IsNullOrWhiteSpace(referenceId) && !string.IsNullOrWhiteSpace(isReadonlyMode))
            {
                result = ServiceHolder.PhoneService.GetPermittedPhonesForOwner(ContextHolder.GetCurrentUserContext(), referenceId, Convert.ToBoolean(isReadonlyMode));
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Email-List-Details

        /// <summary>
        /// A null address or blank reference id is ignored without any error, so callers get no
        /// signal that nothing was stored.
        /// </summary>
        public void AddEmailAddress(EmailAddress emailAddress, string referenceId)
        {
            if (emailAddress is object && !string.IsNullOrWhiteSpace(referenceId))
            {
                ServiceHolder.EmailAddressService.AddEmailAddress(ContextHolder.GetCurrentUserContext(), emailAddress, referenceId);
            }
        }

        /// <summary>
        /// Blank inputs return a new, unfilled EmailAddress instead of null, unlike the list
        /// actions, so the client always receives an object.
        /// </summary>
        public JsonResult AddEmailAddressFromEditorContext(string editingContextId, string referenceId)
        {
            var result = new EmailAddress();
            if (!string.IsNullOrWhiteSpace(editingContextId) && !string.IsNullOrWhiteSpace(referenceId))
            {
                result = ServiceHolder.EmailAddressService.AddEmailAddressFromEditorContext(ContextHolder.GetCurrentUserContext(), editingContextId, referenceId);
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same guard and boolean parsing as GetPhoneList; the readonly flag is passed to the
        /// service, which decides which permitted addresses to return.
        /// </summary>
        public JsonResult GetEmailAddressList(string referenceId, string isReadonlyMode)
        {
            EmailAddress[] result = null;
            if (!string.IsNullOrWhiteSpace(referenceId) && !string.IsNullOrWhiteSpace(isReadonlyMode))
            {
                result = ServiceHolder.EmailAddressService.GetPermittedEmailAddressesForOwner(ContextHolder.GetCurrentUserContext(), referenceId, Convert.ToBoolean(isReadonlyMode));
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region IM-List-Details

        /// <summary>
        /// Like AddEmailAddress, a null address or blank reference id is skipped silently.
        /// </summary>
        public void AddImAddress(InstantMessengerAddress imAddress, string referenceId)
        {
            if (imAddress is object && !string.IsNullOrWhiteSpace(referenceId))
            {
                ServiceHolder.InstantMessengerService.AddInstantMessengerAddress(ContextHolder.GetCurrentUserContext(), imAddress, referenceId);
            }
        }

        /// <summary>
        /// Blank inputs return an empty InstantMessengerAddress rather than null.
        /// </summary>
        public JsonResult AddImAddressFromEditorContext(string editingContextId, string referenceId)
        {
            var result = new InstantMessengerAddress();
            if (!string.IsNullOrWhiteSpace(editingContextId) && !string.IsNullOrWhiteSpace(referenceId))
            {
                result = ServiceHolder.InstantMessengerService.AddInstantMessengerFromEditorContext(ContextHolder.GetCurrentUserContext(), editingContextId, referenceId);
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Blank arguments yield a null JSON body; isReadonlyMode must parse as "true" or "false".
        /// </summary>
        public JsonResult GetImAddressList(string referenceId, string isReadonlyMode)
        {
            InstantMessengerAddress[] result = null;
            if (!string.IsNullOrWhiteSpace(referenceId) && !string.IsNullOrWhiteSpace(isReadonlyMode))
            {
                result = ServiceHolder.InstantMessengerService.GetPermittedInstantMessengerAddressesForOwner(ContextHolder.GetCurrentUserContext(), referenceId, Convert.ToBoolean(isReadonlyMode));
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region OtherContact-List

        /// <summary>
        /// A null contact or blank reference id is skipped with no error.
        /// </summary>
        public void AddOtherContact(OtherContact otherContact, string referenceId)
        {
            if (otherContact is object && !string.IsNullOrWhiteSpace(referenceId))
            {
                ServiceHolder.OtherContactService.AddOtherContact(ContextHolder.GetCurrentUserContext(), otherContact, referenceId);
            }
        }

        /// <summary>
        /// Blank inputs return an empty OtherContact rather than null.
        /// </summary>
        public JsonResult AddOtherContactFromEditorContext(string editingContextId, string referenceId)
        {
            var result = new OtherContact();
            if (!string.IsNullOrWhiteSpace(editingContextId) && !string.IsNullOrWhiteSpace(referenceId))
            {
                result = ServiceHolder.OtherContactService.AddOtherContactFromEditorContext(ContextHolder.GetCurrentUserContext(), editingContextId, referenceId);
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Blank arguments yield a null JSON body; isReadonlyMode must parse as "true" or "false".
        /// </summary>
        public JsonResult GetOtherContactList(string referenceId, string isReadonlyMode)
        {
            OtherContact[] result = null;
            if (!string.IsNullOrWhiteSpace(referenceId) && !string.IsNullOrWhiteSpace(isReadonlyMode))
            {
                result = ServiceHolder.OtherContactService.GetPermittedOtherContactsForOwner(ContextHolder.GetCurrentUserContext(), referenceId, Convert.ToBoolean(isReadonlyMode));
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        /// <summary>
        /// Flattens the log service output into one string-keyed dictionary per row, returned under
        /// the key "data" and allowed on GET.
        /// </summary>
        public DecisionsJsonResult GetLogViewerPartData()
        {
            var loggingService = ServiceHolder.LoggingService;
            var result = loggingService.GetLogOutput(ContextHolder.GetCurrentUserContext()) as ResultData;

            var resultList = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            // Each cell's position i is used to look up result.Columns[i], so cells and columns
            // are matched by index order.
            foreach (var rr in result.Rows)
            {
                row = new Dictionary<string, object>();
                for (int i = 0; i < rr.Data.Length; i++)
                {
                    // Only DateTime values in a column whose DateTimeFormat reads "ShortDate"
                    // become month/day/four-digit-year text; DateTime values in other columns fall
                    // to the general branch and use Convert.ToString.
                    if ((rr.Data[i].OutputValue is object) && (rr.Data[i].OutputValue.GetType() == typeof(DateTime)) && (result.Columns[i].DateTimeFormat.ToString() == "ShortDate"))
                    {
                        row[rr.Data[i].Name] = Convert.ToDateTime(rr.Data[i].OutputValue).ToString("MM/dd/yyyy");
                    }
                    else
                    {
                        // Null cell values become empty strings. Because row[...] assigns, a later
                        // cell with the same Name overwrites an earlier one in that row.
                        row[rr.Data[i].Name] = rr.Data[i].OutputValue is object ? Convert.ToString(rr.Data[i].OutputValue) : string.Empty;
                    }
                }

                resultList.Add(row);
            }

            var resultArr = resultList.ToArray();
            object returnObject = new { data = resultArr };
            return new DecisionsJsonResult { Data = returnObject, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }

        /// <summary>
        /// Copies the request values straight onto a DateModel and renders the shared picker view
        /// at a fixed path; no value is checked.
        /// </summary>
        public ActionResult DateAndTimePicker(string name, string id, string timePickerDisplay, string dataName, string componentName)
        {
            var dateModel = new DateModel();
            dateModel.DateAndTimeEditorInstanceId = id;
            dateModel.Name = name;
            dateModel.TimePickerDisplay = timePickerDisplay;
            dateModel.DataName = dataName;
            dateModel.componentname = componentName;
            return View("~/Views/Action/PropertyGrid/DateAndTimePicker.cshtml", dateModel);
        }

        /// <summary>
        /// Expects "name#value$flowId". For "Region#West$F1", strTemp is ["Region#West","F1"], one
        /// DataPair Name "Region", OutputValue "West" is built, and flow "F1" runs with it. A
        /// missing '$' or '#' makes an index lookup throw IndexOutOfRangeException.
        /// </summary>
        public string CommonComboDataFromFlow(string strName)
        {
            var strTemp = strName.Split('$');
            // strTemp[0] holds no '$' after the first split, so objData always has exactly one
            // element and a single DataPair is sent.
            var objData = strTemp[0].Split('$');
            FlowCompletedInstruction objFlowCompleteInstruction = null;
            var flowService = ServiceHolder.FlowExecutionService;

            var objList = new List<DataPair>();
            foreach (var s in objData)
            {
                objList.Add(new DataPair()
                {
                    Name = s.Split('#')[0],
                    OutputValue = s.Split('#')[1]
                });
            }
            objFlowCompleteInstruction = flowService.RunSyncFlowWithData(ContextHolder.GetCurrentUserContext(), strTemp[1], objList.ToArray());
            // The flow's first result must hold a string array; any other type makes this cast
            // throw InvalidCastException.
            var objReturn = (string[])objFlowCompleteInstruction.ResultData[0].OutputValue;
            var strReturnData = string.Empty;
            foreach (var s in objReturn)
            {
                // Each item is HTML-encoded once and the same encoded text fills itemValue,
                // itemName and the element body, so value and label are always identical.
                var encoded = HttpUtility.HtmlEncode(s);
                strReturnData += "<li class='' itemValue='" + encoded + "' itemName='" + encoded + "'>" + encoded + "</li>";
            }
            return strReturnData;
        }

        #region Error Handling

        /// <summary>
        /// The wrapped exception has no inner exception, so CommonErrorPage keeps it as is,
        /// upper-cases its message and answers with status 500.
        /// </summary>
        [AllowAnonymous]
        public ActionResult RunningInCompatibilityMode()
        {
            return CommonErrorPage(new Exception("Your browser is running in compatibility mode, which is not supported"));
        }

        /// <summary>
        /// Handled the same way as RunningInCompatibilityMode: the message is upper-cased and the
        /// status is 500.
        /// </summary>
        [AllowAnonymous]
        public ActionResult UnSupportedPortal()
        {
            return CommonErrorPage(new Exception("Either your browser does not support HTML5 or you are running in compatibility mode"));
        }

        /// <summary>
        /// To be used to handle all UI errors - can be used from view page OnError handlers.
        /// </summary>
        /// <returns></returns>
        [AllowAnonymous]
        public ActionResult CommonErrorPage(Exception exception)
        {
            // The model is created before the try so the final View call can always render it,
            // even if any later step throws.
            var model = new ErrorModel();

            try
            {
                // A null exception returns null, so no error view is produced.
                if (exception is null)
                    return null;

                try
                {
                    model.ShowDetails = ServerCache.GetPortalSettings().ShowDetailLinkOnErrorDialog;
                }
                catch (Exception e)
                {
                    model.ShowDetails = false;
                    // When the settings cannot be read, details stay hidden and the original
                    // error is still handled below.
                    new Log("Portal Load_Error").LogException(null, e);
                }
                // The exception is logged before unwrapping, so the log keeps the outer wrapper as
                // it arrived.
                var l = new Log("Portal Load_Error");
                l.LogException(null, exception);
                // An HttpUnhandledException is replaced by its direct inner exception; any other
                // exception is replaced by its innermost one through GetBaseException. In both
                // cases, a message containing ZALVOVEX_DOWN_ERROR_MESSAGE (any letter case) keeps
                // the outer exception.
                if ((exception is HttpUnhandledException) && (exception.InnerException != null))
                {
                    if ((exception.Message.IndexOf(ZALVOVEX_DOWN_ERROR_MESSAGE, StringComparison.OrdinalIgnoreCase)) == -1)
                        exception = exception.InnerException;
                }
                else
                {
                    if ((exception.Message.IndexOf(ZALVOVEX_DOWN_ERROR_MESSAGE, StringComparison.OrdinalIgnoreCase)) == -1)
                        exception = exception.GetBaseException();
                }

                if (exception != null)
                {
                    // IsAssignableFrom also matches types derived from TimeoutException; only the
                    // message, encoded, is shown as detail here.
                    if (typeof(System.TimeoutException).IsAssignableFrom(exception.GetType()))
                    {
                        model.ErrorMessage = "Sorry, connection timeout error occured. Please contact your system administrator.";
                        model.ErrorStackTrace = Server.HtmlEncode(exception.Message);
                        Response.StatusCode = 500;
                    }
                    else if (exception is HttpException && (((HttpException)exception).GetHttpCode()) == 404)
                    {
                        model.ErrorMessage = Request.Url != null ? string.Format("Sorry, '{0}://{1}{2}' url not found.", Request.Url.Scheme, Request.Url.Host, Request.RawUrl) : string.Format("Sorry, '{0}' url not found.", Request.RawUrl);
                        model.ErrorStackTrace = exception.Message + exception.StackTrace;
                        Response.StatusCode = 404;
                    }
                    else
                    {
                        // The message is upper-cased here, which is why the later checks look for
                        // "DOES NOT HAVE PERMISSIONS TO USE PORTAL" in capitals.
                        model.ErrorMessage = Server.HtmlEncode(exception.Message).ToUpperInvariant();
                        model.ErrorStackTrace = Server.HtmlEncode(exception.StackTrace);
                        Response.StatusCode = 500;
                    }
                }
                else
                {
                    model.ErrorMessage = "An unexpected error has occured. Please review logs for more details";
                    Response.StatusCode = 500;
                }

                // For any message other than that constant, the service counts as available and
                // the setup slogan fills CompanyName; if reading the setup info fails, CompanyName
                // stays empty and the error page still renders.
                if (model.ErrorMessage != ZALVOVEX_DOWN_ERROR_MESSAGE)
                {
                    model.IsServiceAvailable = true;
                    try
                    {
                        var setupInfo = UserSpecificCache.GetUserPortalSetupInfo();
                        if (setupInfo != null)
                        {
                            model.CompanyName = setupInfo.Slogan;
                        }
                    }
                    catch (Exception ex)
                    {
                        model.CompanyName = "";
                    }
                }

                // The logout button shows if the message contains the permissions text, or if
                // "MustChangePassword" or "Offline Mode" is found case-insensitively at an index
                // above 0; a match starting at the first character does not count.
                if (!(!model.ErrorMessage.Contains("DOES NOT HAVE PERMISSIONS TO USE PORTAL") && model.ErrorMessage.IndexOf("MustChangePassword", StringComparison.InvariantCultureIgnoreCase) <= 0) || model.ErrorMessage.IndexOf("Offline Mode", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    model.ShowLogoutButton = true;
                }

                // Stops IIS from replacing this response body with its own error page for the
                // status code set above.
                Response.TrySkipIisCustomErrors = true;
            }
            catch (Exception er)
            {
                //DO NOTHING
            }

            // Any failure inside the try is swallowed, so this view still renders with whatever
            // fields were filled before the failure.
            return View("CommonErrorPage", model);
        }

        #endregion

        /// <summary>
        /// A failure while sending is rethrown as a plain Exception with only the original message,
        /// so the original type and stack trace do not reach the caller.
        /// </summary>
        public string SendSupport()
        {
            var dms = ServiceHolder.SupportService;
            try
            {
                dms.SendSupportData();
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
            return "Your Support Request Has Been Sent";
        }

        /// <summary>
        /// Handles Ajax Errors and returns Error Dialog
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public ActionResult AjaxErrorHandling(Exception exception, bool isChildAction = false)
        {
            // Logged under the "Ajax Error" category before any text is changed, so the log keeps
            // the unaltered exception.
            var log = new Log("Ajax Error");
            log.LogException(null, exception);

            // Line breaks are stripped and both strings are JavaScript-string-encoded, so they can
            // sit inside the single-quoted arguments of the generated script call.
            var stackTrace = exception.ToString().Replace("\r", string.Empty).Replace("\n", string.Empty).Replace(Environment.NewLine, string.Empty);
            var errorMessage = exception.Message.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("'", "\\'");

            errorMessage = HttpUtility.JavaScriptStringEncode(errorMessage);
            stackTrace = HttpUtility.JavaScriptStringEncode(stackTrace);
            // A 404 shows the requested URL as both title and message, and the status is left as
            // it is; other errors pass undefined as the title.
            if (exception is HttpException && (((HttpException)exception).GetHttpCode()) == 404)
            {
                errorMessage = Request.Url != null ? string.Format("Sorry, \"{0}://{1}{2}\" url not found.", Request.Url.Scheme, Request.Url.Host, Request.RawUrl) : string.Format("Sorry, \"{0}\" url not found.", Request.RawUrl);
                errorMessage = HttpUtility.JavaScriptStringEncode(errorMessage);
                return Content(string.Format("<script>$DP.Dialogs.ErrorPopup.showError(\'{0}\',\'{1}\', 'Error','{2}');</script>", errorMessage, stackTrace, errorMessage));
            }
            else
            {
                // A child action writes into its parent's response, so setting 500 there would
                // change the status of the whole page; only top-level requests get the status
                // change.
                if (!isChildAction)
                {
                    Response.StatusCode = 500;
                    Response.TrySkipIisCustomErrors = true;
                }

                return Content(string.Format("<script>$DP.Dialogs.ErrorPopup.showError(undefined,\'{1}\', 'Error','{0}');</script>", errorMessage, stackTrace));
            }
        }

        /// <summary>
        /// Logs Script errors happened in Decisions UI
        /// </summary>
        /// <param name="exception"></param>
        public void ScriptErrorHandling(string exception)
        {
            var log = new Log("Ajax Error");
            log.LogError(null, exception);
        }

        /// <summary>
        /// This is a utility log for handling ajax erros and wiritng to logs
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="ErrorType"></param>
        public static void logErrors(Exception exception, string ErrorType)
        {
            var log = new Log(ErrorType);
            log.LogError(null, exception);
        }

        /// <summary>
        /// MobileReportPicker - Action
        /// </summary>
        /// <returns></returns>
        public ActionResult MobileReportPicker(string instanceId, string defaultReportId, string defaultFolderId, string currentFolderId, string componentId, string displayViewType, string selectedPickerReportSource, string outPutOption = "Text")
        {
            var reportData = GetReportForTree(defaultReportId, defaultFolderId, currentFolderId, selectedPickerReportSource, false);
            ViewBag.DefaultReportID = defaultReportId;
            ViewBag.InsatnceID = instanceId;
            ViewBag.FolderID = currentFolderId;
            ViewBag.DisplayViewType = displayViewType;
            ViewBag.OutPutOption = outPutOption;
            ViewBag.ComponentID = componentId;
            return View(reportData.ToArray());
        }

        /// <summary>
        /// Shows the application assemblies - Partial Action
        /// </summary>
        /// <returns></returns>
        public PartialViewResult ShowAssemblies()
        {
            return PartialView("~/Areas/HtmlPage/Views/Page/_SystemInformationAppAssembliesView.cshtml");
        }

        /// <summary>
        /// Renders a folder into a portlet
        /// </summary>
        /// <param name="folderId">GUID ID of the folder to render</param>
        /// <param name="pageName">The page to display. Pass null to display the default page.</param>
        /// <returns></returns>
        public ActionResult TabbedFolders(string folderId, string pageName = null)
        {
            var folderViewData = SessionSpecificCache.GetFolderViewData(folderId);
            var selectedPageData = string.IsNullOrWhiteSpace(pageName) ? null : folderViewData.Pages.FirstOrDefault(p => string.Equals(pageName, p.ViewPageName, StringComparison.OrdinalIgnoreCase));
            var selectedPageName = selectedPageData is object ? selectedPageData.ViewPageName : folderViewData.DefaultPageName;
            // The folder id is passed along with the cached data, so the model can refer back to
            // the same session cache entry.
            var model = new TabbedFolderModel(folderViewData, folderId, selectedPageName);
            return PartialView(model);
        }

        /// <summary>
        /// Invalidates a Data Type
        /// </summary>
        /// <param name="dataTypeName">Name of the type to be invalidated</param>
        public void InvalidateDataType(string dataTypeName)
        {
            dataTypeName = HttpUtility.HtmlDecode(dataTypeName);
            SelveNo.InvalidateDataType(dataTypeName);
        }

        /// <summary>
        /// Shows the empty content.
        /// </summary>
        /// <returns>Empty Content</returns>
        public ActionResult ShowEmptyContent()
        {
            return View("~/Areas/HtmlPage/Views/Page/EmptyContent.cshtml");
        }

        /// <summary>
        /// Renders actions bar model
        /// </summary>
        /// <param name="actionBarActionsModel">Parameter contains all the information that is needed to generate action bar</param>
        /// <returns></returns>
        public ActionResult RenderActionsBar(BaseActionBarActionsModel actionBarActionsModel)
        {
            // Wraps the incoming model so the shared action bar view can render it;
            // RefreshActionBarView also ends here.
            var model = new ActionsBarModel(actionBarActionsModel);
            return View("~/Areas/HtmlPage/Views/Page/BaseActionsBarView.cshtml", model);
        }

        /// <summary>
        /// Refreshes action bar view
        /// </summary>
        /// <param name="actionBarActionsModel">Action bar model to be refreshed</param>
        /// <returns></returns>
        public ActionResult RefreshActionBarView(BaseActionBarActionsModel actionBarActionsModel)
        {
            var client = new CommonActionServiceClient();

            // When the folder is found in the session cache, its action headers replace the ones
            // posted by the client; otherwise the posted headers are rendered unchanged.
            var folderView = SessionSpecificCache.GetFolderViewData(actionBarActionsModel.FolderId);
            if (folderView is object)
                actionBarActionsModel.ActionHeaders = folderView.ActionHeaders;

            return RenderActionsBar(actionBarActionsModel);
        }

        /// <summary>
        /// Refreshes the property grid
        /// </summary>
        /// <returns></returns>
        public ActionResult RefreshPropertyGridEditorSilverPart(string folderid)
        {
            // Fails fast with an exception when the folder view is not in the session cache or has
            // no context provider id, since both are needed to open an editor.
            FolderViewData folderView = SessionSpecificCache.GetFolderViewData(folderid);
            if (folderView == null)
            {
                throw new Exception("FolderView not found");
            }

            if (string.IsNullOrEmpty(folderView.ContextProviderID))
            {
                throw new Exception("Context Provider Id not found");
            }

            var model = new ContextProviderNodeModel();

            AbstractUserContext uc = ContextHolder.GetCurrentUserContext();
            if (folderView.ContextProviderID != null)
            {
                var contextProviderService = ServiceHolder.ContextProviderService;
                // Registering an editor returns the token that both fetches the snapshot and is
                // stored as EditingContextID, so later requests can name this editing session.
                var authorizationToken = contextProviderService.RegisterEditor(uc, folderView.ContextProviderID);
                var contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(uc, authorizationToken);
                model.EditingContextID = authorizationToken;
                model.ContextProviderNode = contextProviderNode;
                // OK and Cancel are hidden because this view refreshes an embedded grid rather
                // than opening a dialog.
                model.HideOkCancelButtons = true;
            }

            return this.PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }
    }
}
