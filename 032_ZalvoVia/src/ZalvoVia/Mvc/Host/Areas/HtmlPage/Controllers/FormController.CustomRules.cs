/*
 * Evaluates custom form rules and visibility rules, turns posted form values into typed data
 * pairs, and reacts to events raised by form components. Per-user state is kept in UserDataCache
 * under a flow tracking id plus form id pair, with entries such as the run surface, the visibility
 * rules and the element registration object. Rule inputs are built from form data by MapRuleInputs
 * or GetInputData and then run through the form service. Validation helpers call
 * GetRunTimeValidationIssuesForComponent for each component or value and gather the issues it
 * returns. RaiseEvents uses the cached surface to let data-dependent components respond when a
 * data producer changes.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.ViewModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Bin;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Content;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Folder.FolderTypes;
using TorveNor.ServiceLayer.Services.Folder.FolderTypes.CoreTypes;
using TorveNor.ServiceLayer.Services.FormData;
using TorveNor.ServiceLayer.Services.ServerRunner;
using TorveNor.ServiceLayer.Services.Versioning;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Metrics;
using TorveNor.Utilities.ORM.Aggregation;
using NorbeTix.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using Newtonsoft.Json;
using TorveNor.Utilities.NowConstant;
using TorveNor.DependencyInjection;
using TorveNor.Utilities.System;
using TorveNor.Identity;
using Welnotec.Components;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
public partial class FormController : DecisionsController
{
    /// <summary>
    /// Builds rule inputs from form data. A FormDataItem input is looked up by FormDataName and a
    /// FormEventInputArg input by FormInputName. Inputs whose key is missing, or all inputs when
    /// formData is null, are left out. dataName receives the FormDataName of the last input that
    /// matched, or an empty string when none matched. Example: input A (FormDataItem, "x") and
    /// input B (FormEventInputArg, "y") with formData {x:1} give one pair, A's IName = 1, and
    /// dataName "x".
    /// </summary>
    DataPair[] MapRuleInputs(Dictionary<string, object> formData, FormCustomRuleInput[] ruleInputs, out string dataName)
    {
        List<DataPair> pairs = new List<DataPair>();
        string sMatchedDataName = String.Empty;
        foreach (FormCustomRuleInput input in ruleInputs)
        {
            DataPair pair = null;
            if(input.InputType == FormCustomRuleInputType.FormDataItem)
            {
                if (formData != null && !string.IsNullOrWhiteSpace(input.FormDataName) && formData.ContainsKey(input.FormDataName))
                {
                    sMatchedDataName = input.FormDataName;
                    pair = new DataPair()
                    {
                        Name = input.IName,
                        OutputValue = formData[input.FormDataName]
                    };
                }
            }
            else if (input.InputType == FormCustomRuleInputType.FormEventInputArg)
            {
                if (!string.IsNullOrWhiteSpace(input.FormInputName) && formData != null && formData.ContainsKey(input.FormInputName))
                {
                    sMatchedDataName = input.FormDataName;
                    pair = new DataPair()
                    {
                        Name = input.IName,
                        OutputValue = formData[input.FormInputName]
                    };
                }
            }
            // Unmatched inputs leave pair null and are dropped, so the result can be shorter than
            // ruleInputs, unlike GetInputData.
            if (pair != null) pairs.Add(pair);
        }
        dataName = sMatchedDataName;
        return pairs.ToArray();
    }

    /// <summary>
    /// Lazily walks the component tree depth first with an explicit stack, yielding each component
    /// before its children. Children are pushed in order and so come out in reverse order. Nothing
    /// is yielded when model or its Root is null, and no work runs until the sequence is
    /// enumerated.
    /// </summary>
    public IEnumerable<SilverFormComponentBase> GetComponents(SilverlightPageViewModel model)
    {
        if (model != null && model.Root != null)
        {
            Stack<SilverFormComponentBase> components = new Stack<SilverFormComponentBase>();
            if (model.Root != null)
            {
                components.Push(model.Root);
            }

            do
            {
                // A null child popped from the stack is skipped, and the walk goes on while the
                // stack still holds items.
                SilverFormComponentBase component = components.Pop();
                if (component != null)
                {
                    yield return component;
                    if (component != null)
                    {
                        foreach (SilverFormComponentBase child in component.GetChildrenOneLevel<SilverFormComponentBase>())
                        {
                            components.Push(child);
                        }
                    }
                }
            }
            while (components.Count > 0);
        }
    }

    /// <summary>
    /// Runs the runtime validation for every value in the dictionary, ignoring the keys, against
    /// the same outcome path and concatenates the issues. An empty dictionary gives an empty array.
    /// </summary>
    public ValidationIssue[] CustomValidations(List<DataPair> formdata, Dictionary<string, object> formDataThatProduceOutput, string outComePath = "")
    {
        List<ValidationIssue> validationIssues = new List<ValidationIssue>();

        foreach (KeyValuePair<string, object> kvp in formDataThatProduceOutput)
        {
            ValidationIssue[] validation = GetRunTimeValidationIssuesForComponent(formdata, kvp.Value, outComePath);
            if (validation != null && validation.Any())
                validationIssues.AddRange(validation);
        }
        
        return validationIssues.ToArray();
    }

    /// <summary>
    /// Validates every named component against every path, so 2 named components and 3 paths make 6
    /// validation calls. Null component lists or path arrays are treated as empty, and components
    /// with a blank ComponentName are skipped.
    /// </summary>
    List<ValidationIssue> UpdateComponentsValidation(List<SilverFormComponentBase> components, string[] paths, List<DataPair> formdata)
    {
        List<ValidationIssue> issues = new List<ValidationIssue>();
        foreach (var component in components ?? new List<SilverFormComponentBase>())
        {
            if (component == null || string.IsNullOrWhiteSpace(component.ComponentName))
                continue;
            else
            {
                foreach (var path in paths ?? new string[] { })
                {
                    ValidationIssue[] validation = GetRunTimeValidationIssuesForComponent(formdata, component, path);
                    if (validation != null && validation.Any())
                        issues.AddRange(validation);
                }
            }
        }
        return issues;
    }

    /// <summary>
    /// Returns the registration object for the form, cached per flow tracking id and form id. On a
    /// cache miss, or when the cached value is null, it loads the object from configuration storage
    /// by form id and stores it so later calls in the same flow reuse it.
    /// </summary>
    public ElementRegistration GetFormElementRegistrationObject(string flowtrackingId, string formId)
    {
        ElementRegistration reg = null;
        if (UserDataCache.ContainsKey(flowtrackingId, formId, "FormElementRegistrationObject"))
        {
            reg = UserDataCache.GetValue<ElementRegistration>(flowtrackingId, formId, "FormElementRegistrationObject");
        }
        if (reg == null)
        {
            ConfigurationStorageServiceClient cService = ServiceHolder.ConfigurationStorageService;
            reg = cService.GetByID(ContextHolder.GetCurrentUserContext(), formId);  
            UserDataCache.SetValue(flowtrackingId, formId, "FormElementRegistrationObject", reg);
        }
        return reg;
    }

    /// <summary>
    /// Drops the cached per-user data for this flow tracking id and form id pair. Cached entries
    /// such as the registration object must then be rebuilt by their loaders.
    /// </summary>
    public void ClearFormDataStoreOnServer(string formId, string flowTrackingId)
    {
        var this_log = new Log("FormController");
        this_log.Debug(string.Format("{0}- ClearFormDataStoreOnServer", Request.Browser.Browser));
        UserDataCache.Clear(flowTrackingId, formId);
    }

    /// <summary>
    /// Runs each visibility rule against the posted form data and returns one issue per rule that
    /// gives false or fails. When no rules are passed, the rules cached under "VISIBILITYRULES" are
    /// used.
    /// </summary>
    ValidationIssue[] RunFormVisibilityRule(string flowTrackingId, string formId, FormVisibilityRule[] visibilityRules, DataPair[] formData)
    {
        List<ValidationIssue> issues = new List<ValidationIssue>();
        if (visibilityRules == null)
        {
            visibilityRules = UserDataCache.GetValue<FormVisibilityRule[]>(flowTrackingId, formId, "VISIBILITYRULES");
        }
        Dictionary<string, object> tempVal = new Dictionary<string, object>();
        if (formData != null)
        {
            foreach (DataPair pair in formData)
            {
                // Dictionary.Add throws on a repeated name, so formData must not hold two pairs
                // with the same Name.
                tempVal.Add(pair.Name, pair.OutputValue);
            }
        }
        // With null or empty form data, no rule is evaluated at all, including cached ones, and
        // the result is empty.
        if (formData != null && formData.Length >= 1)
        {
            if (visibilityRules != null)
            {
                foreach (FormVisibilityRule rule in visibilityRules ?? new FormVisibilityRule[] { })
                {
                    // Rules without a RuleId are skipped and never produce an issue.
                    if (string.IsNullOrWhiteSpace(rule.RuleId))
                    {
                        continue;
                    }
                    try
                    {
                        string dataName = string.Empty;
                        DataPair[] inputs = MapRuleInputs(tempVal, rule.RuleInputs ?? new FormCustomRuleInput[] { }, out dataName);
                        // Flow and step tracking ids are passed as null here, while InternalRun
                        // passes the real ones.
                        bool result = ServiceHolder.FormService.RunRuleOrFlow(ContextHolder.GetCurrentUserContext(), null, null, rule.RuleId, inputs);
                        if (!result)
                        {
                            // Details carries the form data name that fed the rule, as reported by
                            // MapRuleInputs, so the client can tie the issue to a field.
                            issues.Add(new ValidationIssue() { Source = rule, Reason = TranslationHelper.GetTranslation("false"), Details = dataName });
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while mapping inputs or running the rule is reported as a
                        // failed rule, without Details, instead of being thrown.
                        issues.Add(new ValidationIssue() { Source = rule, Reason = TranslationHelper.GetTranslation("false") });
                    }
                }
            }
        }
        return  issues.ToArray();
    }

    /// <summary>
    /// Produces typed data pairs for the output data of each outcome scenario. Only the description
    /// named dataName is used when one is given; otherwise all descriptions are used. For each name
    /// it reads the posted value plus the companion fields "_{name}_converter",
    /// "_{name}_DynamicEditingContext" and "_{name}_type". A registered dynamic object wins first,
    /// then a converter, then a declared type; otherwise the raw posted string is kept.
    /// </summary>
    Dictionary<string, DataPair> GetProduceData(FormCollection FormCollectiondata, OutcomeScenarioData[] scenario, string dataName)
    {
        Dictionary<string, DataPair> dict = new Dictionary<string, DataPair>();
        foreach (OutcomeScenarioData outputScenario in scenario)
        {
            DataDescription[] outputData;
            if (dataName != null)
            {
                outputData = outputScenario.OutputData.Where(o => o.Name == dataName).ToArray();
            }
            else
            {
                outputData = outputScenario.OutputData;
            }
            foreach (DataDescription description in outputData)
            {
                string converterType = FormCollectiondata[string.Format("_{0}_converter", description.Name)];
                IFormValueConverter converter = null;
                if (!string.IsNullOrWhiteSpace(converterType))
                {
                    Type t = TypeUtilities.FindTypeByFullName(converterType, true);
                    // A converter type name that cannot be resolved throws. A resolved type that
                    // does not implement IFormValueConverter is ignored, and the value falls
                    // through to the other branches.
                    if (t == null) throw new Exception(string.Format("Type converter '{1}' for '{0}' not found.", description.Name, converterType));
                    if (typeof(IFormValueConverter).IsAssignableFrom(t))
                    {
                        converter = Activator.CreateInstance(t) as IFormValueConverter;
                    }
                }

                string sObjectIdentifier = FormCollectiondata[string.Format("_{0}_DynamicEditingContext", description.Name)];
                object dynObject = null;
                if (!string.IsNullOrWhiteSpace(sObjectIdentifier))
                {
                    dynObject = DynamicObjectContextProvider.GetRegisteredObject(sObjectIdentifier);
                }


                object data = FormCollectiondata[description.Name];

                // A description is skipped only when nothing was posted and there is no converter
                // or dynamic object, so a converter still runs on a null value.
                if (data == null && converter == null && dynObject == null)
                {
                    continue;
                }

                if (dynObject != null)
                {
                    data = dynObject;
                }
                else if (converter != null)
                {
                    data = converter.Convert((string)data, description.Type);
                }
                else
                {
                    string typeName = FormCollectiondata[string.Format("_{0}_type", description.Name)];
                    if (!string.IsNullOrWhiteSpace(typeName))
                    {
                        Type t = TypeUtilities.FindTypeByFullName(typeName, true);
                        if (t == null) throw new Exception(string.Format("Type '{1}' for '{0}' not found.", description.Name, typeName));

                        // A string[] value arrives as JSON array text; for example, ["a","b"]
                        // becomes a two-element array. Other types go through Convert.ChangeType,
                        // which formats with the current thread culture.
                        if (t == typeof(string[]))
                        {
                            object jsonArray = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize((string)data, t);
                            data = jsonArray;
                        }
                        else
                        {
                            data = Convert.ChangeType(data, t);
                        }
                    }
                }
                // When several scenarios output the same name, the first converted value is kept
                // and later ones are ignored.
                if (!dict.ContainsKey(description.Name))
                    dict.Add(description.Name, new DataPair(description.Name, data));
            }
        }
        return dict;
    }

    /// <summary>
    /// Builds exactly one pair per rule input, in input order. When a FormDataItem or
    /// FormEventInputArg key is blank or missing, the pair gets the value false. Example: input A
    /// (FormDataItem, "x") and input B (FormEventInputArg, "z") with rawData {x:5} give [A=5,
    /// B=false].
    /// </summary>
    protected static DataPair[] GetInputData(IDictionary<string, object> rawData, FormCustomRuleInput[] inputs)
    {
        List<DataPair> dataPairs = new List<DataPair>();
        foreach (FormCustomRuleInput input in inputs)
        {
            DataPair pair = null;
            if (input.InputType == FormCustomRuleInputType.FormDataItem)
            {
                if (!string.IsNullOrWhiteSpace(input.FormDataName) && rawData.ContainsKey(input.FormDataName))
                {
                    pair = new DataPair()
                    {
                        Name = input.IName,
                        OutputValue = rawData[input.FormDataName]
                    };
                }
                else
                {
                    pair = new DataPair()
                    {
                        Name = input.IName,
                        OutputValue = false
                    };
                }
            }
            else if (input.InputType == FormCustomRuleInputType.FormEventInputArg)
            {
                if (!string.IsNullOrWhiteSpace(input.FormInputName) && rawData.ContainsKey(input.FormInputName))
                {
                    pair = new DataPair()
                    {
                        Name = input.IName,
                        OutputValue = rawData[input.FormInputName]
                    };
                }
                else
                {
                    pair = new DataPair()
                    {
                        Name = input.IName,
                        OutputValue = false
                    };
                }
            }

            // An input of any other type still gets a pair, with only its Name set and OutputValue
            // left at its default.
            if (pair == null)
                pair = new DataPair()
                {
                    Name = input.IName
                };
            
            dataPairs.Add(pair);
        }
        return dataPairs.ToArray();
    }

    /// <summary>
    /// Runs the rule with inputs mapped from the raw data and returns the rule name with its result (null if the rule could not be run)
    /// </summary>
    protected Tuple<string, bool?> InternalRun(IDictionary<string, object> rawData, string flowTrackingId, string stepTrackingId, FormVisibilityRule rule)
    {
        DataPair[] data = GetInputData(rawData, rule.RuleInputs);
        bool? result = null;
        // Any exception from the rule run is swallowed and result stays null, so callers can tell
        // "could not run" apart from false.
        try
        {
            if (data != null)
            {
                result = ServiceHolder.FormService.RunRuleOrFlow(ContextHolder.GetCurrentUserContext(), flowTrackingId, stepTrackingId,  rule.RuleId, data);
            }
        }
        catch (Exception)
        {

        }
        return new Tuple<string, bool?>(rule.RuleName, result);
    }

    /// <summary>
    /// Handles client events raised by a component, named in the comma-separated "Events" field and
    /// identified by "ComponentId", on a surface already cached for this flow and form. A click on
    /// a postback component is recorded in the surface's postback history. When the component
    /// produces data, each data-dependent component is told which variable names changed. The JSON
    /// list of components that asked for a client update is returned; in every other case the
    /// result is null.
    /// </summary>
    public ActionResult RaiseEvents(FormCollection formCollectionData)
    {
        string id = GetInstanceSpecificValueFromFormCollection(formCollectionData, FORM_ID);
        string flowTrackingId = GetInstanceSpecificValueFromFormCollection(formCollectionData, FLOW_TRACKING_ID);
        // The "Events" field must be posted, since Split is called on it directly.
        string[] evtNames = formCollectionData["Events"].Split(',');
        string componentId = formCollectionData["ComponentId"];
        SilverFormEvent[] evts = BaseFormRunSurface.GetFormEvents(evtNames);
        BaseFormRunSurface surface = null;

        if (UserDataCache.ContainsKey(flowTrackingId, id, "BaseFormRunSurface"))
        {
            surface = UserDataCache.GetValue<BaseFormRunSurface>(flowTrackingId, id, "BaseFormRunSurface");
            SilverFormComponentBase rootElement = surface.FormObject.Root;
            // The component is null when no child has the id; both type checks then fail, and
            // nothing happens.
            SilverFormComponentBase component = rootElement.GetChildren<SilverFormComponentBase>().FirstOrDefault(c => c.ComponentId == componentId);
            if (component is ISilverFormPostbackComponent && (evts ?? new SilverFormEvent[] { }).Any(e => e.Name == SilverFormEvents.Click.Name))
            {
                surface.postbackButtonsHistory.Add(component.ComponentName);
            }
            if (component is ISilverFormDataProducer)
            {
                List<FormDataChangedControls> controlIds = new List<FormDataChangedControls>();
                List<string> dataNames = new List<string>();
                foreach (OutcomeScenarioData data in ((ISilverFormDataProducer)component).OutcomeScenarios ?? new OutcomeScenarioData[] { })
                {
                    foreach (DataDescription desc in data.OutputData ?? new DataDescription[] { })
                    {
                        // Names are deduplicated across outcome scenarios, so each changed
                        // variable is reported once.
                        if (!dataNames.Contains(desc.Name))
                            dataNames.Add(desc.Name);
                    }
                }
                string[] variableNames = dataNames.ToArray();
                IEnumerable<IDataDependentComponent> dataComponents = rootElement.GetChildren<IDataDependentComponent>();
                Dictionary<string, object> formData = null;
                SyncDictionary<string, object> currentData = null;
                // The surface's form data is refreshed from this post only when some component
                // depends on data, because only those components read it.
                if (dataComponents.Any())
                {

                    // FormCollection is assigned before GetFormData so the data read reflects this
                    // post.
                    surface.FormCollection = formCollectionData;
                    formData = surface.GetFormData();
                    currentData = surface.CurrentFormData;
                }

                foreach (IDataDependentComponent dataComponent in dataComponents)
                {
                    if (dataComponent == null)
                        continue;
                    // Each component gets its own plain dictionary built from the surface's
                    // synchronized current data, so changes to that dictionary do not touch the
                    // surface's store.
                    dataComponent.Data = new DataDependentComponentHelper() { FormData = formData, CurrentFormData = currentData.ToDictionary(entry => entry.Key, entry => entry.Value), };
                    // The flag is cleared before the call, so only components that set it during
                    // this FormDataChanged call are reported to the client.
                    dataComponent.RunFormDataChanged = false;
                    dataComponent.FormDataChanged(variableNames, formCollectionData);
                    if (dataComponent.RunFormDataChanged)
                    {
                        controlIds.Add(new FormDataChangedControls() { ComponentId = ((SilverFormComponentBase)dataComponent).ComponentId, FunctionParameter = dataComponent.FormDataChangedParameter });
                    }
                }
                if (controlIds.Count > 0)
                {
                    return Json(controlIds);
                }
            }
        }
        return null;
    }

    public ActionResult PerformFlowSearch(FormCollection formCollectionData, string componentId)
    {
        BaseFormRunSurface surface = GetFormRunSurfaceFromFormCollection(formCollectionData);
        IDataDependentComponent component = surface.GetComponents().FirstOrDefault(s => s.ComponentId == componentId) as IDataDependentComponent;
        if (component != null)
        {
        }
        return null;
    }

    /// <summary>
    /// Checks if the ui element passed in is of type DataContentBase
    /// </summary>
    private static bool IsControlDataContentBase(object control)
    {
        // Also true for subclasses, because CheckGenricType walks the whole base type chain.
        return CheckGenricType(control, typeof(DataContentBase<,>));
    }

    /// <summary>
    /// Checks if the ui element passed in is of type ListDataContentBase
    /// </summary>
    private static bool IsControlListDataContentBase(object control)
    {
        return CheckGenricType(control, typeof(ListDataContentBase<,>));
    }

    /// <summary>
    /// Check if a generic type is contained in the control class passed in
    /// </summary>
    private static bool CheckGenricType(object obj, Type typeToCheck)
    {
        // Walks from the runtime type up through its base classes, comparing each generic type's
        // open definition with typeToCheck. Interfaces are not checked, and a null obj throws.
        // Example: for class X : DataContentBase<A,B>, X itself is not generic, but its base
        // DataContentBase<A,B> matches.
        Type objType = obj.GetType();

        while (objType != null)
        {
            if (objType.IsGenericType && objType.GetGenericTypeDefinition() == typeToCheck)
            {
                return true;
            }
            objType = objType.BaseType;
        }

        return false;
    }
}
