/*
 * Serves the postbacks that drive a running form. It resumes a flow from the run surface cached
 * for the flow and form, writes values edited in the page into dynamic editing contexts or the
 * context provider service, and parses numeric editor input in the user's culture. It also renders
 * flow instructions through the form surface partial view and handles uploaded files and dynamic
 * grid rows. Editing context ids starting with "DynamicContextID_" are routed to
 * DynamicObjectContextProvider. Their paths are joined with "|~|" on the way in and split again in
 * SetDynamicContextValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Models.Form;
using ZalvoVia.Mvc.Host.Model_Binders;
using ZalvoVia.Mvc.Host.Global;
using ZalvoVia.Mvc.Host.Controls;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Globalization;
using ZalvoVia.Security;
using TorveNor.ServiceLayer.Services.Context;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        /// <summary>
        /// Asks the form service for the next form in the session for this flow and step, then
        /// renders it as a hosted form.
        /// </summary>
        private ActionResult FillAssignmentInternal(string flowTrackingId, string stepTrackingId, string instanceID)
        {
            NextFormInSessionInstruction instruction = ServiceHolder.FormService.GetNextFormInSessionInstruction(ContextHolder.GetCurrentUserContext(), flowTrackingId, stepTrackingId);
            return this.DisplayFlowInstruction(instruction, instanceID);
        }

        /// <summary>
        /// Handles Re-Run FormRule after and form submit where any of the input form element has a specific rule attached.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ContinueFlow(FormCollection data)
        {
            new Log("FormController").Debug(string.Format("{0}-Continue Flow", Request.Browser.Browser));
            BaseFormRunSurface currentInstanceFormSurface = null;

            // If a submit is pending on the surface or on any child surface, the stored submit
            // instruction is rendered straight away. Otherwise, the posted data is applied, the
            // outcome path is selected, and the client handler receives the serialized form
            // issues. When no surface is cached, the result is null.
            try
            {
                /* get the form surface for this instance.*/
                string formId = GetInstanceSpecificValueFromFormCollection(data, FORM_ID);
                string flowTrackingId = GetInstanceSpecificValueFromFormCollection(data, FLOW_TRACKING_ID);
                string instanceId = this.GetInstanceIdFromCollection(data);

                if (UserDataCache.ContainsKey(flowTrackingId, formId, "BaseFormRunSurface"))
                {
                    currentInstanceFormSurface = UserDataCache.GetValue<BaseFormRunSurface>(flowTrackingId, formId, "BaseFormRunSurface");

                    //if this is a form submit or if there's a form submit in the hierarchy, submit the form immediately
                    if (currentInstanceFormSurface.IsFormSumbit || currentInstanceFormSurface.ChildFormSurfaces.Any(s => s.IsFormSumbit))
                    {
                        return DisplayFlowInstruction(currentInstanceFormSurface.SubmitInstruction, instanceId);
                    }
                    string outcomePath = data["_outcomePath"];

                    // FormCollection is set before SelectPath so the surface holds this post's
                    // data when the outcome path is selected.
                    currentInstanceFormSurface.FormIssues.IsFromStartUp = false; ;
                    currentInstanceFormSurface.FormCollection = data;
                    currentInstanceFormSurface.SelectPath(outcomePath, true);
                    currentInstanceFormSurface.FormIssues.IsContinueFlow = true;
                    currentInstanceFormSurface.FormIssues.FormId = formId;

                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    string formIssues = jss.Serialize(currentInstanceFormSurface.GetFormIssues());
                    // The serialized issues are pasted directly into the script as an object
                    // literal argument for the client handler.
                    return JavaScript("$DP.Form.BaseFormRunSurface.HandleCheckRulesToBeRunResult(" + formIssues + ")");
                }
            }
            catch (Exception ex)
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();
                object formIssues = null;

                if (currentInstanceFormSurface != null)
                    formIssues = jss.Serialize(currentInstanceFormSurface.FormIssues);

                new Log("FormController").Debug(ex.ToString());
                // The client error handler gets the raw message, a display message with newlines
                // removed, a flag telling whether it is a BusinessRuleException, and the
                // serialized issues when a surface was loaded. For a BusinessRuleException, the
                // display message is the exception's own message.
                string errorMessage = ex.Message.Replace(Environment.NewLine, string.Empty);

                //Display custom message to user if its Generic Business Rule Exception
                if (ex is BusinessRuleException)
                {
                    errorMessage = (ex as BusinessRuleException).Message;
                }

                return JavaScript(string.Format("$DP.Form.BaseFormRunSurface.OnFormProcssingError({0},{1},{2}, {3})", jss.Serialize(ex.Message), jss.Serialize(errorMessage), (ex is BusinessRuleException).ToString().ToLower(), formIssues));
            }
            return null;
        }

        /// <summary>
        /// Stores the checked items as a pair named "value", or an empty array when none are
        /// selected. Dynamic contexts go through SetDynamicContextValue and return its validation
        /// snapshot. Other contexts are written through the context provider service and return
        /// empty content.
        /// </summary>
        public ActionResult SubmitCheckListEditorValue(string editingContext, string[] path, List<string> selectedElements)
        {
            DataPair pair = new DataPair();
            pair.Name = "value";
            pair.OutputValue = (selectedElements != null) ? selectedElements.ToArray() : new string[0];
            if (editingContext.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
            {
                /* this is a dynamic context.*/
                return SetDynamicContextValue(editingContext, string.Join("|~|", path), pair);
            }
            else
            {
                ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContext, path, pair);
                return Content("");
            }
        }

        /// <summary>
        /// Parses the value by editor type and returns "false" without storing anything when
        /// parsing fails. On success, the service path returns "true", while the dynamic context
        /// path returns the validation snapshot JSON.
        /// </summary>
        public ActionResult SubmitDigitsEditorValue(string editingContext, string[] path, string value, NumericEditorType type, bool isnullableType = false)
        {
            object val;
            if (TryParseNumericType(type, value, out val, isnullableType))
            {
                DataPair pair = new DataPair() { Name = "value", OutputValue = val };
                if (editingContext.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
                {
                    /* this is a dynamic context.*/
                                return SetDynamicContextValue(editingContext, string.Join("|~|", path), pair);
                }
                else
                {
                    ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContext, path, pair);
                    return Content("true");
                }
            }
            else
                return Content("false");
            
        }

        /// <summary>
        /// Parses with the user's cached culture and NumberStyles.Any, so group separators,
        /// currency symbols and exponents are accepted. In a culture with a comma decimal
        /// separator, "1,5" as Double gives 1.5. Null or empty input always succeeds, giving null
        /// when nullable and otherwise a boxed int 0 whatever the requested type.
        /// </summary>
        public static bool TryParseNumericType(NumericEditorType type, string s, out object val, bool isnullableType = false)
        {
            var culture = UserSpecificCache.GetUserCulture();
            var style = NumberStyles.Any;

            if (string.IsNullOrEmpty(s))
            {
                if(isnullableType)
                    val = null;
                else
                    val = 0;
                return true;
            }
            switch(type)
            {
                // On failure, TryParse leaves the default of the target type in the out variable.
                // For example, "70000" as Int16 returns false with val set to (short)0.
                case NumericEditorType.Byte :    byte bval;  var resb = byte.TryParse(s, style, culture, out bval);      val = bval; return resb;
                case NumericEditorType.Int16:    short sval; var ress = short.TryParse(s, style, culture, out sval);     val = sval; return ress;
                case NumericEditorType.Int32:    int ival;   var resi = int.TryParse(s, style, culture, out ival);       val = ival; return resi;
                case NumericEditorType.Int64:    long lval;                               var resl = long.TryParse(s, style, culture, out lval);      val = lval; return resl;
                case NumericEditorType.UInt16:   ushort usval;   var resus = ushort.TryParse(s, style, culture, out usval); val = usval; return resus;
                case NumericEditorType.UInt32:   uint uival;     var resui = uint.TryParse(s, style, culture, out uival);   val = uival; return resui;
                case NumericEditorType.UInt64:   ulong ulval;    var resul = ulong.TryParse(s, style, culture, out ulval);  val = ulval; return resul;
                case NumericEditorType.Single:   float fval;     var resfl = float.TryParse(s, style, culture, out fval);   val = fval; return resfl;
                case NumericEditorType.Double:   double dblval;  var resd = double.TryParse(s, style, culture, out dblval); val = dblval; return resd;
                case NumericEditorType.Decimal:  decimal cval;   var resc = decimal.TryParse(s, style, culture, out cval); val = cval; return resc;
                default:
                    // Any editor type not listed here throws instead of returning false.
                    throw new Exception("Unknown numeric type encountered: " + type);
            }
        }

        public void EditCompleteDynamicContextValue(string dynamicEditingContextID)
        {
            // Blank ids are ignored. Completion is reported as Done here and as Cancel in
            // CancelDynamicContextValue.
            if (!string.IsNullOrWhiteSpace(dynamicEditingContextID))
            {
                DynamicObjectContextProvider.EditComplete(dynamicEditingContextID, EditCompleteType.Done);
            }
        }

        public void CancelDynamicContextValue(string dynamicEditingContextID)
        {
            if (!string.IsNullOrWhiteSpace(dynamicEditingContextID))
            {
                DynamicObjectContextProvider.EditComplete(dynamicEditingContextID, EditCompleteType.Cancel);
            }
        }

        public ActionResult SetDynamicContextValue(string dynamicEditingContextID, string path, [ModelBinder(typeof(DataPairParameterModelBinder))] DataPair value)
        {
            // Only a pair named "value" is accepted, which is the name the checklist and numeric
            // editors use.
            if (value == null || value.Name != "value")
                throw new InvalidOperationException("Invalid data pair name.");

            /* set the value*/
            if (!string.IsNullOrWhiteSpace(dynamicEditingContextID))
            {
                // The path is split on "|~|" with empty parts dropped, so "a|~||~|b" becomes [a,
                // b].
                DynamicObjectContextProvider.SetValue(dynamicEditingContextID, path.Split(new string[] { "|~|" }, StringSplitOptions.RemoveEmptyEntries), value.OutputValue);
            }
            // Issues for the whole context are returned, with a null path, even when a blank id
            // skipped the update.
            return GetPartialSnapshot(dynamicEditingContextID, null);
        }

        public void RemoveValue(string editingContext, string[] path, int index)
        {
            // Removes, or moves by one place, the item at index in the collection found at path in
            // the editing context. The move methods return the provider's result as JSON, allowed
            // over GET.
            DynamicObjectContextProvider.RemoveValue(editingContext, path, index);
        }

        public JsonResult MoveValueUp(string editingContext, string[] path, int index)
        {
            return Json(DynamicObjectContextProvider.MoveValueUp(editingContext, path, index), JsonRequestBehavior.AllowGet);
        }

        public JsonResult MoveValueDown(string editingContext, string[] path, int index)
        {
            return Json(DynamicObjectContextProvider.MoveValueDown(editingContext, path, index), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This method can get used by the dynamic context editors to get a 
        /// validation snapshot view to be able to display validation issues 
        /// held by the specific editing context.
        /// </summary>
        public JsonResult GetPartialSnapshot(string dynamicEditingContextID, string[] path)
        {
            ValidationIssue[] validationResults = null;
            // Without an id, no lookup happens, and the JSON data is null.
            if (!string.IsNullOrWhiteSpace(dynamicEditingContextID))
            {
                validationResults = DynamicObjectContextProvider.GetValidationIssues(dynamicEditingContextID, path);
            }

            return new JsonResult()
            {
                Data = validationResults,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Displays the startup instruction held by the server cache, if any, as a non-hosted form.
        /// </summary>
        public ActionResult RunStartupInstruction(string instanceID)
        {
            FlowExecutionStateInstruction instruction = ServerCache.GetStartupInstruction();
            if (instruction != null)
            {
                return DisplayFlowInstruction(instruction, instanceID, false);
            }
            else
                return null;
        }

        /// <summary>
        /// Displays the form provided by the given instruction.
        /// </summary>
        public ActionResult RunNextFormInSessionInstruction(NextFormInSessionInstruction instruction, string instanceID)
        {
            return DisplayFlowInstruction(instruction, instanceID, false);
        }

        /// <summary>
        /// Wraps the instruction in the model rendered by the form surface partial view. The step
        /// tracking id is filled only for form-in-session instructions and is empty otherwise. A
        /// null instruction throws on its first use.
        /// </summary>
        public ActionResult DisplayFlowInstruction(FlowExecutionStateInstruction instruction, string instanceID, bool isFormHosted = true)
        {
            FormSurfaceModel model = new FormSurfaceModel();
            model.FlowTrackingId = instruction.FlowTrackingId;
            model.FlowStepTrackingId = instruction is BaseFormInSessionInstruction ? ((BaseFormInSessionInstruction)instruction).StepTrackingId : string.Empty;
            model.Instruction = instruction;
            model.IsFormHosted = isFormHosted;

            // MOBILE
            ViewBag.IsMobileRequest = isMobileRequest;

            model.InstanceID = instanceID;
            return PartialView("~/Areas/HtmlPage/Views/Form/FormSurfaceView.cshtml", model);
        }

        /// <summary>
        /// Reads the upload through the helper, stores it in the session file holder, and returns
        /// its id and byte size. DisposeUploadedData later removes it by that id. With the default
        /// JsonRequestBehavior, a GET request is refused.
        /// </summary>
        public ActionResult UploadFile(string actionUniqueId)
        {
            var fileData = FileUploadHelper.GetFileDataFromQqUploader(this.Request);
            string fileId = FileHolder.StorInSession(fileData, "");
            return new JsonResult()
            {
                Data = new { fileId = fileId, size = fileData.Contents.Length }
            };
        }

        /// <summary>
        /// Reads the whole request body into memory and returns [file name, Base64 contents, byte
        /// count]. For example, a 3-byte file gives a 4-character Base64 string and the size "3".
        /// MaxJsonLength is raised so large files still serialize.
        /// </summary>
        public ActionResult UploadFileAndReturnResult(string actionUniqueId)
        {
            if (Request["qqfile"] == null || Request.InputStream == null)
                throw new Exception("No file to upload");

            byte[] fileContents;
            using (var memoryStream = new System.IO.MemoryStream())
            {
                Request.InputStream.CopyTo(memoryStream);
                fileContents = memoryStream.ToArray();
            }

            var encodedFile = Convert.ToBase64String(fileContents, 0, fileContents.Length);

            List<string> fileObject = new List<string>
            {
                Request["qqfile"], //name
                encodedFile, //contents
                Convert.ToString(fileContents.Length) //size
            };

            Request["qqfile"].Remove(0);

            return new JsonResult()
            {
                Data = fileObject,
                MaxJsonLength = Int32.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet

            };
        }

        /// <summary>
        /// Ids are separated by '#', and empty segments are skipped, so "a##b#" removes only a and
        /// b from the session.
        /// </summary>
        public void DisposeUploadedData(string fileIds)
        {
            var fileIDs = fileIds.Split('#');
            if (fileIDs.Any())
            {
                foreach (string fileID in fileIDs)
                {
                    if (!string.IsNullOrEmpty(fileID))
                    {
                        FileHolder.RemoveFromSession(fileID);
                    }
                }
            }
        }

        /// <summary>
        /// In "delete" mode, rowId is 1-based: "3" removes index 2 from both the form data array
        /// and the processed data list. Both are then re-registered and the processed rows are
        /// returned. "edit" mode returns the processed rows unchanged. Any other mode, or a missing
        /// context, gives a JSON empty string.
        /// </summary>
        public JsonResult ProcessDynamicDataGridRecords(string contextIDForFormData, string contextIDForProcessedData, string rowId, string operationMode)
        {
            if (operationMode == "delete")
            {
                dynamic registeredObjectForContextData = DynamicObjectContextProvider.GetRegisteredObject(contextIDForFormData);
                dynamic registeredObjectForProcessedData = DynamicObjectContextProvider.GetRegisteredObject(contextIDForProcessedData);
                if (registeredObjectForContextData != null && registeredObjectForProcessedData != null)
                {
                    dynamic valuesList;
                    {
                        List<object> selectedGridRecords = new List<object>();
                        // The form data context must hold an object[], and the processed data
                        // context a List<Dictionary<string, object>>; otherwise the casts throw.
                        selectedGridRecords.AddRange((object[])registeredObjectForContextData);
                        selectedGridRecords.RemoveAt(Convert.ToInt32(rowId) - 1);
                        // Each object is re-registered under its id with the prefix removed, and
                        // the read-back below still uses the prefixed id.
                        DynamicObjectContextProvider.UnRegisterDynamicObjectContext(contextIDForFormData.Replace("DynamicContextID_", ""));
                        DynamicObjectContextProvider.RegisterDynamicObjectContext(selectedGridRecords.ToArray(), contextIDForFormData.Replace("DynamicContextID_", ""));
                        List<Dictionary<string, object>> valuesHashList;
                        valuesList = registeredObjectForProcessedData;
                        valuesHashList = (List<Dictionary<string, object>>)valuesList;
                        valuesHashList.RemoveAt(Convert.ToInt32(rowId) - 1);
                        DynamicObjectContextProvider.UnRegisterDynamicObjectContext(contextIDForProcessedData.Replace("DynamicContextID_", ""));
                        DynamicObjectContextProvider.RegisterDynamicObjectContext(valuesList, contextIDForProcessedData.Replace("DynamicContextID_", ""));
                        registeredObjectForProcessedData = DynamicObjectContextProvider.GetRegisteredObject(contextIDForProcessedData);
                        return new DecisionsJsonResult()
                        {
                            Data = registeredObjectForProcessedData.ToArray(),
                            JsonRequestBehavior = JsonRequestBehavior.AllowGet
                        };
                    }
                }
            }
            else
                if (operationMode == "edit")
                {
                    // Edit mode changes nothing and returns the current processed rows for the
                    // grid to redraw.
                    dynamic registeredObjectForProcessedData = DynamicObjectContextProvider.GetRegisteredObject(contextIDForProcessedData);
                    return new DecisionsJsonResult()
                    {
                        Data = registeredObjectForProcessedData.ToArray(),
                        JsonRequestBehavior = JsonRequestBehavior.AllowGet
                    };
                }

            return Json(string.Empty);
        }
    }
}
