/*
 * Serves form-designer and form-runtime requests. It gathers element names and ids for a
 * registration picker by walking a configuration-storage tree, and it validates masked text
 * against fixed or custom regular expressions. It replaces tag data in a shared dictionary and
 * runs startup validation and rule checks on a BaseFormRunSurface. Posted fields are read by
 * appending an instance id to a base key. RunStartup and AddChildFormSurface give each root
 * component of a form controller its own child surface in the parent's ChildFormSurfaces list, and
 * that list is reused, pruned and extended across calls. The rule endpoints return the resulting
 * issues as JSON.
 */
#region using

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.FormRender;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.AutoCompleteBox;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.ListBoxSelector;
using NorbeTix.UI.NumericUpDown;
using NorbeTix.UI.SilverAccordion;
using NorbeTix.UI.SliderControl;
using NorbeTix.UI.Tab;
using NorbeTix.UI.TimePicker;
using NorbeTix.Utilities;
using ZalvoVia.Mvc.Extensions;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using Newtonsoft.Json;
using Silverdark.FormsDesignControls;
using Welnotec.Components;
using Silverdark.FormsDesignControls.DependenciesModel;
using Silverdark.Misc;
using SilverdarkDialogBox;
using NorbeTix.UI.PieChartBox;
using NorbeTix.UI.Pagination;
using NorbeTix.UI.BubbleChartBox;
using NorbeTix.UI.LineChartBox;
using System.Resources;
#endregion

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class FormController : DecisionsController
    {
        /// <summary>
        /// Base names of posted fields; the real field name is this prefix followed by the instance
        /// id, as built by GetInstanceSpecificValueFromFormCollection.
        /// </summary>
        public const string FLOW_TRACKING_ID = "_flowTrackingId_";
        public const string FORM_ID = "_formId_";

        #region RenderForm

        #region FormDesigner controller methods

        /// <summary>
        /// Returns a two-entry array, or JSON null when no leaf element is found: entry 0 holds
        /// element names joined by '#' and entry 1 holds the matching ids in the same order. The
        /// path arrives as one comma-separated string.
        /// </summary>
        public JsonResult LoadElementRegistrationPickerItems(string editingContextId, string path)
        {
            var placeHolder = new ElementForTree();
            var placeHolders = new List<ElementForTree>();
            var folderIDs = new List<string>();
            // The same user context is used for the folder and storage queries, while the snapshot
            // call fetches the context again.
            var context = ContextHolder.GetCurrentUserContext();

            var pathSplit = path.Split(',');

            // The snapshot's EditorConfigurationValues drive the tree query below: slot 0 must
            // hold an ElementType[] and slot 1 an IntersectFilter, or the casts throw
            // InvalidCastException.
            var node = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId, pathSplit);


            var folderServiceClient = ServiceHolder.FolderService;
            // Only the current user's root folders are searched, and their ids are passed as one
            // array.
            var folders = folderServiceClient.GetMyRootFolders(context);

            foreach (var folder in folders)
            {
                folderIDs.Add(folder.FolderID);
            }

            var contextProviderNodeModel = new ContextProviderNodeModel
            {
                EditingContextID = editingContextId,
                ContextProviderNode = node,
                Path = pathSplit
            };

            var configurationStorageServiceClient = ServiceHolder.ConfigurationStorageService;
            // The two false/true flags are passed as they are; the element types and filter come
            // from the editor configuration of the node at this path.
            var scriptForTrackingTables =
                configurationStorageServiceClient.GetElementsForTree(context, folderIDs.ToArray(), false, true,
                    (ElementType[])contextProviderNodeModel.ContextProviderNode.EditorConfigurationValues[0].OutputValue,
                    (IntersectFilter)contextProviderNodeModel.ContextProviderNode.EditorConfigurationValues[1].OutputValue);
            
            // Stays null unless GetChildItems meets at least one element, so an empty tree or a
            // tree of folders only yields null data.
            string[] result = null;
            // Each top-level item is folded into the same accumulator, so the output follows the
            // tree order depth-first.
            if (scriptForTrackingTables.Length != 0)
                foreach (var t in scriptForTrackingTables)
                    result = GetChildItems(t, result, editingContextId, path);
            // AllowGet is needed because MVC otherwise rejects JSON results on GET requests.
            return new DecisionsJsonResult
            {
                Data = result,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Recursive depth-first walk. A non-element node is expanded through GetSubElementsForTree
        /// and each child is folded in turn, while an element is appended. Example: elements A (id
        /// 1) then B (id 2) give ["A#B", "1#2"].
        /// </summary>
        private string[] GetChildItems(ElementForTree treeItem, string[] elementRegistrationPickerItems, string editingContextId, string path)
        {
            if (!treeItem.IsElement)
            {
                // Each non-element node repeats the context, split and snapshot work so that it
                // can read the same editor configuration as the caller.
                var context = ContextHolder.GetCurrentUserContext();

                var pathSplit = path.Split(',');

                var node = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId, pathSplit);

                var contextProviderNodeModel = new ContextProviderNodeModel
                {
                    EditingContextID = editingContextId,
                    ContextProviderNode = node,
                    Path = pathSplit
                };

                // Sub-elements are filtered by the same ElementType[] and IntersectFilter casts as
                // the root query, so folders and elements are filtered consistently at every
                // depth.
                var childElements = ServiceHolder.ConfigurationStorageService.GetSubElementsForTree(context, treeItem.Id, true,
                    (ElementType[])
                        contextProviderNodeModel.ContextProviderNode.EditorConfigurationValues[0].OutputValue,
                    (IntersectFilter)
                        contextProviderNodeModel.ContextProviderNode.EditorConfigurationValues[1].OutputValue);

                foreach (var childItem in childElements)
                {
                    elementRegistrationPickerItems = GetChildItems(childItem, elementRegistrationPickerItems, editingContextId, path);
                }

                return elementRegistrationPickerItems;

            }

            // The first element found creates the array; += on a null string yields just the name,
            // so no leading '#' appears.
            if (elementRegistrationPickerItems == null)
            {
                elementRegistrationPickerItems = new string[2];
                elementRegistrationPickerItems[0] += treeItem.Name;
                elementRegistrationPickerItems[1] += treeItem.Id;
            }
            else
            {
                // Later elements are joined with '#', which keeps entry 0 and entry 1 aligned
                // position by position.
                elementRegistrationPickerItems[0] += "#" + treeItem.Name;
                elementRegistrationPickerItems[1] += "#" + treeItem.Id;
            }
            return elementRegistrationPickerItems;
        }

        /// <summary>
        /// Returns every issue found for one value. An empty value gives only the "must be
        /// specified" issue. The Custom type reports a missing regex or a mismatch as Fatal with an
        /// auto-fix key. Other types can report both a length issue and a format issue.
        /// </summary>
        public ValidationIssue[] GetValidationsForAdvancedMaskedTextBox(string value, SilverAdvancedMaskedTextBox contentControl)
        {
            var issues = new List<ValidationIssue>();
            var controlName = contentControl.DataName;
            if (string.IsNullOrEmpty(value))
            {
                // A null DataName is replaced by an empty string in the message.
                var issue = new ValidationIssue { Reason = string.Format(TranslationHelper.GetTranslation("'{0}' must be specified"), controlName ?? ""), Source = contentControl };
                issues.Add(issue);
            }
            else if (contentControl.TextType == TextType.Custom)
            {
                if(string.IsNullOrEmpty(contentControl.CustomRegex))
                {
                    // The missing regex is reported here before any match is tried;
                    // IsValueValidForMaskedText would otherwise only answer false.
                    issues.Add(new ValidationIssue(contentControl, TranslationHelper.GetTranslation("Please Provide the valid custom mask"), level: BreakLevel.Fatal, autoFixKey: "CustomRegex"));
                }
                else if (!IsValueValidForMaskedText(contentControl.TextType, value, contentControl.CustomRegex))
                    issues.Add(new ValidationIssue(contentControl, TranslationHelper.GetTranslation(string.Format("Please enter valid text")),
                        level: BreakLevel.Fatal, autoFixKey: "Text"));
            }
            else
            {
                // Example: MaximumNumber 5 and the value "123456" (length 6) add this issue, while
                // the format check below still runs.
                if (value.Length > contentControl.MaximumNumber)
                {
                    var issue = new ValidationIssue(contentControl, TranslationHelper.GetTranslation("Text length cannot be greater then Maximum length"));
                    issues.Add(issue);
                }
                // No custom regex is passed here, so the Normal type always passes and the other
                // types use the fixed patterns.
                if (!IsValueValidForMaskedText(contentControl.TextType, value))
                {
                    // The message names the enum value, as in "Please enter valid Email".
                    var issue = new ValidationIssue
                    {
                        Reason =
                            string.Format(TranslationHelper.GetTranslation("Please enter valid {0}"),
                                contentControl.TextType.ToString()),
                        Source = contentControl
                    };
                    issues.Add(issue);
                }
            }


            return issues.ToArray();
        }

        /// <summary>
        /// Picks a pattern for the text type and tests the whole value, except for Normal, which
        /// accepts anything, and Custom, whose anchoring depends on the supplied regex.
        /// </summary>
        private bool IsValueValidForMaskedText(TextType textType, string valueToTest, string customRegex = null)
        {
            string pattern = string.Empty;

            switch (textType)
            {
                case TextType.Normal:
                    return true;
                case TextType.WholeNumber:
                    // Digits only; the pattern also accepts an empty string, so "12" passes and
                    // "12a" fails.
                    pattern = @"^\d*[0-9]?$";
                    break;
                case TextType.Decimal:
                    // At least one digit, with an optional fraction after '.' or ','. "3.14" and
                    // "3,14" pass, while "3." and ".5" fail because each side needs a digit.
                    pattern = @"^\d*[0-9](|\.\d*[0-9]|,\d*[0-9])?$";
                    break;
                case TextType.Currency:
                    // Optional leading '$', then digits, then either no fraction or exactly two
                    // decimals: "$12.50" and "12" pass, "12.5" fails.
                    pattern = @"^\$?\d+(\.(\d{2}))?$";
                    break;
                case TextType.Email:
                    // This pattern is anchored, so the whole value must match.
                    pattern = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";
                    break;
                case TextType.SocialSecurity:
                    // Exactly the form ddd-dd-dddd, as in "123-45-6789".
                    pattern = @"^\d{3}-\d{2}-\d{4}$";
                    break;
                case TextType.Custom:
                    // An empty custom regex means no match rather than an empty pattern, which
                    // would match everything.
                    if (string.IsNullOrEmpty(customRegex))
                        return false;
                    else
                        pattern = customRegex;
                    break;
                default:
                    // Any TextType not listed above throws instead of silently passing.
                    throw new ArgumentOutOfRangeException("textType");
            }

            // Regex.IsMatch throws ArgumentException when the custom pattern is not a valid
            // regular expression.
            return Regex.IsMatch(valueToTest, pattern);
        }

        /// <summary>
        /// Replaces the tag data stored for one data context id with the array deserialized from
        /// the posted JSON list.
        /// </summary>
        public void UpdateCompactTagDataInDynamicContext(string dataContextId, string compactTagDataObjects)
        {
            var serializer = new JavaScriptSerializer();
            var tagDataObjectList = serializer.Deserialize<List<TagData>>(compactTagDataObjects);
            // The old entry is removed first so that Add replaces the value for this id instead of
            // colliding with an existing key.
            DynamicObjectContextProvider.DynamicObjectHolderDictionary.Remove(dataContextId);
            DynamicObjectContextProvider.DynamicObjectHolderDictionary.Add(dataContextId, tagDataObjectList.ToArray());
        }
        #endregion

        #region FormFunctions

        /// <summary>
        /// Example: the key "_formId_" with instance id "3" reads the field "_formId_3"; a missing
        /// field gives null.
        /// </summary>
        public static string GetInstanceSpecificValueFromFormCollection(FormCollection formCollection, string key)
        {
            var keyName = $"{key}{GetInstanceIdFromCollection(formCollection)}";
            return formCollection[keyName];
        }

        public static string GetInstanceIdFromCollection(FormCollection formCollection)
        {
            // Precondition: the "_from_instance_" field must be posted, or TrimEnd throws on null.
            // Trailing double quotes are stripped, so 7" becomes 7.
            return formCollection["_from_instance_"].TrimEnd('"');
        }
        /// <summary>
        /// Runs when the form loads in the browser. Runs the startup validation and the auto-triggered rules
        /// of the form and of the child form surfaces of its form controllers, and returns the resulting form issues.
        /// </summary>
        /// <param name="formCollection">FormCollection</param>
        /// <returns>ActionResult</returns>
        public ActionResult RunStartup(FormCollection formCollection)
        {
            // The form id is stamped on the issues of the base surface and of every child surface
            // below.
            string formId = GetInstanceSpecificValueFromFormCollection(formCollection, FORM_ID);
            string flowTrackingId = GetInstanceSpecificValueFromFormCollection(formCollection, FLOW_TRACKING_ID);
            // Without a surface for this collection the action returns null instead of a JSON
            // result.
            var baseFormRunSurface = this.GetFormRunSurfaceFromFormCollection(formCollection);
            
            if (baseFormRunSurface != null)
            {
                // The collection and event id are set before validation and rule runs, so those
                // calls see this request's values.
                baseFormRunSurface.FormCollection = formCollection;

                var ruleProcessingEventID = formCollection["__rule_processing_event_id__"];
                baseFormRunSurface.ProcessingInBackgroundEventId = ruleProcessingEventID;
                baseFormRunSurface.RunStartupValidation();

                //For AutoTriggers
                baseFormRunSurface.CheckRulesToBeRun(new RunRuleObject(true));
                // These flags are set after the rules have run and mark the issues as coming from
                // startup without continuing the flow.
                baseFormRunSurface.FormIssues.FormId = formId;
                baseFormRunSurface.FormIssues.IsFromStartUp = true;
                baseFormRunSurface.FormIssues.IsContinueFlow = false;
              
                // For a surface that belongs to a controller, the search covers the components of
                // its own controller item; otherwise it covers all of the surface's components.
                // Either way, only IFormController components are kept.
                IEnumerable<SilverFormComponentBase> controllerComponent = (baseFormRunSurface.FormControllerComponent?.GetComponents(baseFormRunSurface.ControllerComponentItemId)
                                       ?? baseFormRunSurface.GetComponents()).Where(s => s is IFormController);

                if (controllerComponent.Count() > 0)
                {
                    foreach (var controllComponent in controllerComponent)
                    {
                        if (controllComponent != null)
                        {
                            var controller = controllComponent as IFormController;
                            // Each RootComponents key stands for one controller item, and each
                            // gets its own child surface keyed by its ComponentId; a null
                            // dictionary skips that controller.
                            var controlDictionary = controller.RootComponents;
                            if (controlDictionary == null)
                                continue;
                            var controllerComponents = controlDictionary.Keys.ToArray();
                            foreach (var c in controllerComponents)
                            {
                                // Returns the existing child for this item id when there is one,
                                // so repeated startups reuse a child surface instead of stacking
                                // duplicates.
                                var childSurface = AddChildFormSurface(formId, baseFormRunSurface, controllComponent,
                                    c.ComponentId);
                                if (childSurface != null)
                                {
                                    childSurface.FormIssues.IsFromStartUp = true;
                                    childSurface.FormIssues.IsContinueFlow = false;
                                    childSurface.FormCollection = formCollection;
                                    childSurface.ProcessingInBackgroundEventId = ruleProcessingEventID;
                                    // Unlike the base surface, the child's startup flags and
                                    // collection are set before its validation runs, and its
                                    // FormId is set afterwards.
                                    childSurface.RunStartupValidation();
                                    childSurface.FormIssues.FormId = formId;
                                    childSurface.CheckRulesToBeRun(new RunRuleObject(true));


                                }
                            }
                        }
                    }
                    
                }

                // Only the base surface's issues are serialized here.
                return new DecisionsJsonResult { Data = baseFormRunSurface.GetFormIssues() };
            }

            return null;
        }

        /// <summary>
        /// First prunes controller-bound children whose item id no longer appears among the root
        /// component ids of any child's controller. It then returns the child already bound to
        /// controllerComponentItemId, or builds a new one from the cached model of formId and links
        /// it to the parent in both directions.
        /// </summary>
        public static BaseFormRunSurface AddChildFormSurface(string formId, BaseFormRunSurface parentBaseFormSurface, SilverFormComponentBase controllerComponent, string controllerComponentItemId)
        {
            if (parentBaseFormSurface != null)
            {
                // Collects the distinct ComponentIds from the RootComponents of every child's
                // controller; a child is kept only while its own item id appears here.
                var controllerComponentIds =
                    parentBaseFormSurface.ChildFormSurfaces.Select(s => s.FormControllerComponent)
                        .SelectMany(d => d.RootComponents.Keys.Select(r => r.ComponentId))
                        .Distinct();

                // Children without a FormControllerComponent are never pruned.
                var childSurfaceToRemove = parentBaseFormSurface.ChildFormSurfaces.Where(s => s.FormControllerComponent != null && !controllerComponentIds.Contains(s.ControllerComponentItemId));

                // The lazy query reads the same list that is being changed, so it is copied first;
                // removing while enumerating it would throw.
                foreach (var childSurface in new List<BaseFormRunSurface>(childSurfaceToRemove))
                {
                    parentBaseFormSurface.ChildFormSurfaces.Remove(childSurface);
                }
            }

            // Precondition: the parent must not be null here, whatever the check above allows.
            BaseFormRunSurface baseFormRunSurface = parentBaseFormSurface.ChildFormSurfaces.Where(s => s.FormControllerComponent != null && s.ControllerComponentItemId == controllerComponentItemId).FirstOrDefault();

            if (baseFormRunSurface != null)
                return baseFormRunSurface;
            // The cached model for formId seeds only a newly created surface; existing children
            // keep their own state.
            var cachedValue = UserDataCache.GetModelValue(formId);
            //Adding child to parent BaseFormRunSurface
            {
                baseFormRunSurface = new BaseFormRunSurface(cachedValue);
                var controller = controllerComponent as IFormController;
                baseFormRunSurface.ControllerComponentItemId = controllerComponentItemId;
                baseFormRunSurface.FormControllerComponent = controller;
                baseFormRunSurface.ParentFormSurface = parentBaseFormSurface;
                // Registering the child with the parent lets later calls, and
                // CheckBatchRulesToBeRun through ParentFormSurface, find it.
                parentBaseFormSurface.ChildFormSurfaces.Add(baseFormRunSurface);
                return baseFormRunSurface;
            }
        }

        /// <summary>
        /// Removes only the first controller-bound child with this item id and does nothing when
        /// none matches.
        /// </summary>
        public static void RemoveChildFormSurface(BaseFormRunSurface parentBaseFormSurface, string controllerComponentItemId)
        {
            BaseFormRunSurface childSurfaceToRemove = parentBaseFormSurface.ChildFormSurfaces.Where(s => s.FormControllerComponent != null && s.ControllerComponentItemId == controllerComponentItemId).FirstOrDefault();

            if (childSurfaceToRemove != null)
            {
                parentBaseFormSurface.ChildFormSurfaces.Remove(childSurfaceToRemove);
            }
        }

        /// <summary>
        /// This method is used to check rule validation on server side for 
        /// editor loose focus, editor gain focus, editor blur event.
        /// </summary>
        /// <param name="formCollectionData">FormCollection</param>
        /// <returns>ActionResult</returns>
        [HttpPost]
        public ActionResult CheckBatchRulesToBeRun(FormCollection formCollectionData)
        {
            // Logs the browser name for each batch call.
            new Log("FormController").Debug($"{this.Request.Browser.Browser}- CheckBatchRulesToBeRun");
            // The rule objects arrive as one JSON array string; trailing quotes are stripped
            // before deserializing.
            string allRunRuleObjectsToBeEvaluated = formCollectionData["runRuleObjects"].TrimEnd('"');
            var runRuleObjects = (RunRuleObject[])JsonConvert.DeserializeObject(allRunRuleObjectsToBeEvaluated, typeof(RunRuleObject[]));
            BaseFormRunSurface baseFormRunSurface = this.GetFormRunSurfaceFromFormCollection(formCollectionData);
            if (baseFormRunSurface == null)
                return null;

            var ruleProcessingEventID = formCollectionData["__rule_processing_event_id__"];
            baseFormRunSurface.ProcessingInBackgroundEventId = ruleProcessingEventID;
            // The result can be null, and it is then returned as is at the end.
            var result = baseFormRunSurface.CheckRulesToBeRun(runRuleObjects);
            
            baseFormRunSurface.FormIssues.IsContinueFlow = false;
            // For a child surface, the parent's issues are merged into a copy of the child's
            // result. The serialize and deserialize round trip builds new FormIssues dictionaries,
            // so the parent's entries do not land in the child's own CustomValidations or
            // VisibilityIssueses.
            if (result != null && baseFormRunSurface.ParentFormSurface != null)
            {
                BaseFormRunSurface parentFormRunSurface = baseFormRunSurface.ParentFormSurface;
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                string serialize = javaScriptSerializer.Serialize(result);
                var runRulesResult = javaScriptSerializer.Deserialize<RunRulesResult>(serialize);

                // These members are copied back by reference, after the round trip, from the
                // original result.
                runRulesResult.ComponentKeys = result.ComponentKeys;
                runRulesResult.DataChangedControls = result.DataChangedControls;
                runRulesResult.ChildFormResult = result.ChildFormResult;
                runRulesResult.FormIssues = runRulesResult.FormIssues ?? new FormIssues();
                runRulesResult.FormIssues.CustomValidations = runRulesResult.FormIssues.CustomValidations ?? new SyncDictionary<string, CustomValidation[]>();
                runRulesResult.FormIssues.VisibilityIssueses = runRulesResult.FormIssues.VisibilityIssueses ?? new SyncDictionary<string, VisibilityIssues>();
                // The consume-data bag is set back to the child's original bag, so the parent
                // entries added below also go into the child's own bag.
                runRulesResult.FormIssues.ConsumeDataBag = result.FormIssues.ConsumeDataBag;
                // When the parent has no FormIssues, the merged copy is dropped and the unmerged
                // result is returned at the end.
                if (parentFormRunSurface.FormIssues != null)
                {
                    if (parentFormRunSurface.FormIssues.CustomValidations != null)
                    {
                        foreach (var customValidation in parentFormRunSurface.FormIssues.CustomValidations)
                        {
                            runRulesResult.FormIssues.CustomValidations.Add(customValidation);
                        }
                    }

                    if (parentFormRunSurface.FormIssues.VisibilityIssueses != null)
                    {
                        foreach (var visibilityIssues in parentFormRunSurface.FormIssues.VisibilityIssueses)
                        {
                            runRulesResult.FormIssues.VisibilityIssueses.Add(visibilityIssues);
                        }
                    }
                    if (parentFormRunSurface.FormIssues.ConsumeDataBag != null)
                    {
                        foreach (var consumeData in parentFormRunSurface.FormIssues.ConsumeDataBag)
                        {
                            runRulesResult.FormIssues.ConsumeDataBag.Add(consumeData);
                        }
                    }
                    // ChildFormResult is replaced with one entry per child surface of the parent,
                    // each carrying only that surface's FormIssues.
                    if (baseFormRunSurface.ParentFormSurface.ChildFormSurfaces.Count > 0)
                    {
                        List<RunRulesResult> results = new List<RunRulesResult>();
                        foreach (var childFormSurface in baseFormRunSurface.ParentFormSurface.ChildFormSurfaces)
                        {
                            results.Add(new RunRulesResult() { FormIssues = childFormSurface.FormIssues });
                        }

                        runRulesResult.ChildFormResult = results.ToArray();
                    }
                    return new DecisionsJsonResult(runRulesResult);
                }

            }
            else if (result != null)
            {

                // For a top-level surface, its own children's issues are attached so that the
                // client receives them in one response.
                if (baseFormRunSurface.ChildFormSurfaces.Count > 0)
                {
                    List<RunRulesResult> results = new List<RunRulesResult>();
                    foreach (var childFormSurface in baseFormRunSurface.ChildFormSurfaces)
                    {
                        results.Add(new RunRulesResult() { FormIssues = childFormSurface.FormIssues });
                    }

                    result.ChildFormResult = results.ToArray();
                }
            }

            return new DecisionsJsonResult(result);
        }


        /// <summary>
        /// Appends item1's arrays after res's and copies item1's issues into res, which is changed
        /// in place and returned. A null item1 returns res untouched. res's three arrays must not
        /// be null, because Concat throws on null.
        /// </summary>
        private static RunRulesResult MergeFormIssues(RunRulesResult item1,RunRulesResult res)
        {
            if (item1 == null) return res;

            res.ChildFormResult = res.ChildFormResult.Concat(item1.ChildFormResult ?? new RunRulesResult[0]).ToArray();

            res.ComponentKeys = res.ComponentKeys.Concat(item1.ComponentKeys ?? new string[0]).ToArray();

            res.DataChangedControls = res.DataChangedControls.Concat(item1.DataChangedControls ?? new FormDataChangedControls[0]).ToArray();

            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            string serialize = javaScriptSerializer.Serialize(res.FormIssues);
            // The round trip gives res a new FormIssues, so the entries added below do not change
            // the object res held before.
            res.FormIssues = javaScriptSerializer.Deserialize<FormIssues>(serialize);
            res.FormIssues.CustomValidations = res.FormIssues.CustomValidations ?? new SyncDictionary<string, CustomValidation[]>();
            res.FormIssues.VisibilityIssueses = res.FormIssues.VisibilityIssueses ?? new SyncDictionary<string, VisibilityIssues>();
            res.FormIssues.ConsumeDataBag = res.FormIssues.ConsumeDataBag ?? new ConcurrentBag<ConsumeDataExecutionList>();
            if (item1.FormIssues != null)
            {
                if (item1.FormIssues.CustomValidations != null)
                {
                    // The cast requires the SyncDictionary values to be ConcurrentDictionary
                    // instances at runtime.
                    foreach (var customValidation in (ConcurrentDictionary<string, CustomValidation[]>)item1.FormIssues.CustomValidations)
                    {
                        res.FormIssues.CustomValidations.Add(customValidation);
                    }
                }

                if (item1.FormIssues.VisibilityIssueses != null)
                {
                    foreach (var visibilityIssue in (ConcurrentDictionary<string, VisibilityIssues>)item1.FormIssues.VisibilityIssueses)
                    {
                        res.FormIssues.VisibilityIssueses.Add(visibilityIssue);
                    }
                }

                if (item1.FormIssues.ConsumeDataBag != null)
                {
                    foreach (var consumeData in item1.FormIssues.ConsumeDataBag)
                    {
                        res.FormIssues.ConsumeDataBag.Add(consumeData);
                    }
                }
            }

            return res;
        }


        /// <summary>
        /// Called when there is a form rule validation needs to be done from server side. 
        /// This method will find the object of BaseFormRunSurface in the
        /// static class UserDataCache and will call the method CheckRulesToBeRun
        /// defined in BaseFormRunSurface class.
        /// </summary>
        /// <param name="formCollectionData">FormCollection</param>
        /// <returns>ActionResult</returns>
        public ActionResult CheckRulesToBeRun(FormCollection formCollectionData)
        {
            // Both ids pick the cached surface for this form within this flow.
            string formId = GetInstanceSpecificValueFromFormCollection(formCollectionData, FORM_ID);
            string flowTrackingId = GetInstanceSpecificValueFromFormCollection(formCollectionData, FLOW_TRACKING_ID);
            //Fetching FormRunsurface from UserData Cache
            if (UserDataCache.ContainsKey(flowTrackingId, formId, "BaseFormRunSurface"))
            {
                string componentId = formCollectionData["ComponentId"];
                // Only the exact string "true" runs all rules; any other value or a missing field
                // means false.
                bool runAllRules = formCollectionData["RunAllRule"] == "true";
                var baseFormRunSurface = UserDataCache.GetValue<BaseFormRunSurface>(flowTrackingId, formId,
                    "BaseFormRunSurface");

                baseFormRunSurface.FormCollection = formCollectionData;
                baseFormRunSurface.FormIssues.FormId = formId;
                var ruleProcessingEventID = formCollectionData["__rule_processing_event_id__"];
                baseFormRunSurface.ProcessingInBackgroundEventId = ruleProcessingEventID;
                // The rule request is built from the posted component id, the Events field and the
                // run-all flag.
                RunRulesResult runRulesResult = baseFormRunSurface.CheckRulesToBeRun(new RunRuleObject(componentId, formCollectionData["Events"], runAllRules));
                if (runRulesResult != null)
                {
                    baseFormRunSurface.FormIssues.IsFromStartUp = false;
                    baseFormRunSurface.FormIssues.IsContinueFlow = false;

                    // Returns the surface's FormIssues rather than the RunRulesResult; a null
                    // result or a missing cache entry falls through to null.
                    return new DecisionsJsonResult(baseFormRunSurface.FormIssues);
                }
            }

            return null;
        }

        #endregion

        #endregion

    }
}
