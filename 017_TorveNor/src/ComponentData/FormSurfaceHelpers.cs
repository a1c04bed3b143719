/*
 * Creates, loads, serializes and saves form surfaces in configuration storage, and answers
 * designer questions about the components on a surface. GetFromRegistration and GetFormSurfaceById
 * read stored bytes under the current user context and hand them to ReadSurface, which
 * deserializes them into a new FormSurface. SaveSurface runs the reverse path: it prepares and
 * serializes the surface, copies derived data onto the registration, stores it with history and
 * then queues a cleanup job. The remaining helpers scan the surface's components to list triggers,
 * control names, data names, input type options and validation issues.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ComponentData
{
    public static class FormSurfaceHelpers
    {
        /// <summary>
        /// Produces an empty surface that carries only its registration ID. ReadSurface uses it
        /// when there is no stored data and createNew is true.
        /// </summary>
        public static FormSurface Create(string registrationId)
        {
            return new FormSurface
            {
                RegistrationId = registrationId,
            };
        }

        /// <summary>
        /// ReadSurface is called with createNew left at true, so a missing or empty stored entry
        /// yields a new empty surface rather than null.
        /// </summary>
        public static FormSurface GetFromRegistration(string registrationId)
        {
            return ReadSurface(ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), registrationId), registrationId);
        }

        /// <summary>
        /// Starting designer size is 500 by 400, with a grid layout root container.
        /// </summary>
        public static FormSurface CreateUserDefinedFormSurface(string registrationId)
        {
            return new FormSurface
            {
                RegistrationId = registrationId,
                DesignerWidth = 500,
                DesignerHeight = 400,
                RootContainerType = RootContainerType.GridLayout
            };
        }

        /// <summary>
        /// A null or zero-length buffer returns null when createNew is false and a fresh surface
        /// from Create otherwise. isDesignTime is applied only when there is data to deserialize.
        /// </summary>
        public static FormSurface ReadSurface(this byte[] buffer, string registrationId, bool createNew = true, bool isDesignTime = false)
        {
            if (buffer == null || buffer.Length == 0)
            {
                if (!createNew)
                {
                    return null;
                }

                return Create(registrationId);
            }

            // I don't like that I have to set the registration ID here.
            FormSurface surface = new FormSurface { RegistrationId = registrationId, Name = null, FolderId = null, IsDesignTime = isDesignTime };
            // Fills the instance built above instead of constructing a new one, with NoUpdate as
            // the reference update policy.
            ObjectGraphSerializer.Deserialize(buffer, surface, DataGraph.ReferenceUpdatePolicy.NoUpdate);
            return surface;
        }

        public static byte[] WriteSurface(this FormSurface surface)
        {
            return ObjectGraphSerializer.Serialize(surface);
        }

        /// <summary>
        /// Order matters here. OnBeforeSave runs before serialization so its changes end up in the
        /// stored bytes, the registration fields are set before SaveWithHistory stores them, and
        /// the cleanup job is queued only after the save.
        /// </summary>
        public static void SaveSurface(this FormSurface surface, ElementRegistration registration, byte[] preview = null)
        {
            surface.OnBeforeSave();
            byte[] buffer = surface.WriteSurface();
            // Reads the property and discards the value, so only any effect of its getter counts
            // here.
            _ = surface.DesignTimeInputData;

            registration.BehaviorType = surface.BehaviorType;
            // The behavior type is compared as an exact string. The matching element type flag is
            // appended only when it is absent, so saving again does not duplicate it.
            if (registration.BehaviorType == "TorveNor.ComponentData.UserDefinedFormBehavior")
            {
                if (!registration.ElementAttribute.Contains(ElementType.UserControl))
                {
                    registration.ElementAttribute = registration.ElementAttribute.Concat(new ElementType[] { ElementType.UserControl }).ToArray();
                }
            }

            if (registration.BehaviorType == "TorveNor.ComponentData.DataRepeaterFormBehavior")
            {
                if (!registration.ElementAttribute.Contains(ElementType.UserControlRepeater))
                {
                    registration.ElementAttribute = registration.ElementAttribute.Concat(new ElementType[] { ElementType.UserControlRepeater }).ToArray();
                }
            }

            // The background ID is copied only when its registration can be fetched. A failed
            // lookup is logged, the save carries on, and the registration's previous
            // BackgroundElementID is left unchanged.
            if (!string.IsNullOrWhiteSpace(surface.FormBackgroundId))
            {
                try
                {
                    if (ElementRegistrationUtils.Fetch(surface.FormBackgroundId, false, false) != null)
                    {
                        registration.BackgroundElementID = surface.FormBackgroundId;
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error(ex, "Error getting Background Element with ID '" + surface.FormBackgroundId + "'.");
                }
            }

            DataDescription[] dds = surface.GetSurfaceInputData();
            OutcomeScenarioData[] outcomeData = surface.OutcomeScenarios;

            // The dependency check sees the new input and outcome data before they are assigned to
            // the registration.
            SystemDependencyValidation.CheckIssues(registration, dds, outcomeData);

            registration.InputData = dds;
            // ToArray stores a new array rather than the surface's own array instance.
            registration.OutcomeData = outcomeData.ToArray();            

            // The IsInvalid flag is recomputed on every save. It is removed first and added again
            // only when validation reports a Fatal issue, so a form that validates again loses the
            // flag. A null attribute array starts as an empty list.
            List<ElementType> types = new List<ElementType>(registration.ElementAttribute ?? new ElementType[0]);
            types.Remove(ElementType.IsInvalid);
            if ((surface.GetValidationIssues() ?? new ValidationIssue[0]).Any(issue => issue.Level == BreakLevel.Fatal))
            {
                types.Add(ElementType.IsInvalid);
            }
            registration.ElementAttribute = types.ToArray();

            // The second byte array is always empty, and an empty preview is stored when none is
            // given.
            ConfigurationStorageService.Instance.SaveWithHistory(UserContextHolder.GetCurrent(), registration, buffer, new byte[] { }, preview ?? new byte[] { });

            // This needs to happen after the save so the DD's of the form can be resolved
            var userContext = UserContextHolder.GetCurrent();
            // The job runs later through the thread job queue. The context captured above is
            // registered again inside it, so ClearUnusedFormDatas runs under the saving user's
            // context.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(new SimpleDelegate(() =>
            {
                using (UserContextHolder.Register(userContext))
                {
                    surface.ClearUnusedFormDatas();
                }
            })));
        }

        /// <summary>
        /// When runtime CSS names are allowed, IDs come from the form data entry named by
        /// CssDocumentDataName, and only if that value is a string array; any other value adds
        /// nothing. Otherwise the surface's fixed CssDocumentIds are used. Background surfaces are
        /// followed recursively and their IDs appended, so own IDs {a} plus background {b} give {a,
        /// b}. Duplicates are kept.
        /// </summary>
        public static string[] GetSurfaceDocumentIds(FormSurface surface, IDictionary<string, object> formDataDictionary)
        {
            var documentIds = new List<string>();
            if (surface.AllowRuntimeCSSFileName)
            {
                if (!string.IsNullOrEmpty(surface.CssDocumentDataName) &&
                    formDataDictionary.ContainsKey(surface.CssDocumentDataName))
                {
                    documentIds.AddRange(formDataDictionary[surface.CssDocumentDataName] as string[] ?? new string[0]);
                }
            }
            else
            {
                documentIds.AddRange(surface.CssDocumentIds ?? new string[0]);
            }

            if (surface.BackgroundSurface != null)
            {
                documentIds.AddRange(GetSurfaceDocumentIds(surface.BackgroundSurface, formDataDictionary));
            }

            return documentIds.ToArray();
        }

        /// <summary>
        /// Returns null, not an empty array, when no component has a non-blank name and at least
        /// one provided event.
        /// </summary>
        public static FormTriggerSourceData[] GetControlTriggersOnSurface(IFormSurface surface)
        {
            FormTriggerSourceData[] result = null;

            IEnumerable<ISilverFormEventsProvider> eventProviders =
                surface.FilterChildren<ISilverFormEventsProvider>()
                    .Where(p => p != null && !string.IsNullOrWhiteSpace(p.ComponentName) && p.ProvidedEvents != null && p.ProvidedEvents.Length != 0);

            if (eventProviders.Count() != 0)
            {
                result = eventProviders.Select(p => GetTriggerData(p)).ToArray();
            }
            return result;
        }

        /// <summary>
        /// Description joins the input data names with ", " for data consumers and is null for
        /// other components. The image is the first tuple item looked up by the component's full
        /// type name.
        /// </summary>
        private static FormTriggerSourceData GetTriggerData(ISilverFormEventsProvider p)
        {
            return new FormTriggerSourceData
            {
                ComponentName = p.ComponentName,
                Events = p.ProvidedEvents,
                DefaultImage = FormToolboxImageInfo.GetFormControlImageInfo(p.GetType().FullName).Item1,
                Description = p is IDataConsumer consumer ? string.Join(", ", consumer.InputData?.Select(s => s.Name) ?? new string[0]) : null,
                ControlTypeName = p.GetType().Name
            };
        }

        /// <summary>
        /// Each named provider contributes one "Name : event text" line per event, so a button with
        /// two events gives two lines. A provider with no events adds nothing but still counts, so
        /// the placeholder appears only when no named provider exists at all.
        /// </summary>
        public static string[] GetControlTriggersOnSurfaceAsString(IFormSurface surface)
        {
            string[] result;

            IEnumerable<ISilverFormEventsProvider> eventProviders = surface.FilterChildren<ISilverFormEventsProvider>().Where(p => p != null && !string.IsNullOrWhiteSpace(p.ComponentName));
            if (eventProviders.Count() == 0)
            {
                result = new string[] { "no event providers found" };
            }
            else
            {
                result = eventProviders.Select(p => (p.ProvidedEvents ?? new FormTriggerType[0]).Select(ev => $"{p.ComponentName} : {ev.GetTextForEnum()}")).ExpandLists().ToArray();
            }
            return result;
        }

        /// <summary>
        /// With showOnlyDataProviders, only data producers that are also form components are
        /// listed, and the placeholder appears when none exist. excludeNotFocusable filters only
        /// the component names: parts are gathered from every selected component that supports
        /// parts and appended after the names.
        /// </summary>
        public static string[] GetAllControls(IFormSurface surface, bool showOnlyDataProviders = true, bool includeParts = true, bool excludeNotFocusable = false)
        {
            string[] result;
            IEnumerable<IFormComponent> comps;

            if (showOnlyDataProviders)
            {
                comps = surface.FilterChildren<ISilverFormDataProducer>().OfType<IFormComponent>();
            }
            else
            {
                comps = surface.FilterChildren<IFormComponent>();
            }

            if (comps.Count() == 0)
            {
                result = new string[] { "no data producers found" };
            }
            else
            {
                if (excludeNotFocusable)
                {
                    result = comps.Where(c => !(c is INotFocusableFormComponent))
                                  .Select(c => c.ComponentName)
                                  .ToArray();
                }
                else
                {
                    result = comps.Select(c => c.ComponentName)
                                  .ToArray();
                }

                if (includeParts)
                {
                    var parts = comps.Where(c => c is ISupportParts).SelectMany(c => (c as ISupportParts)?.GetParts(false));
                    result = result.ToList().Also(controls => controls.AddRange(parts)).ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Keys are display labels. The two options "Form Input Data" and "Form Component" are
        /// always present, and the two postback options are added only when the surface has at
        /// least one postback component.
        /// </summary>
        public static Dictionary<string, FormCustomRuleInputType> GetInputTypes(IFormSurface surface)
        {
            Dictionary<string, FormCustomRuleInputType> inputTypeOptions = new Dictionary<string, FormCustomRuleInputType>();

            bool hasButtons = false;

            if (surface.FilterChildren<ISilverFormPostbackComponent>().Count() > 0)
            {
                hasButtons = true;
            }

            inputTypeOptions.Add("Form Input Data", FormCustomRuleInputType.InputData);
            inputTypeOptions.Add("Form Component", FormCustomRuleInputType.Form);

            if (hasButtons == true)
            {
                inputTypeOptions.Add("Last Postback Button", FormCustomRuleInputType.LastPostbackButton);
                inputTypeOptions.Add("Postback Buttons List", FormCustomRuleInputType.PostbackButtonsList);
            }

            return inputTypeOptions;
        }

        /// <summary>
        /// Later entries with the same name overwrite earlier ones. So surface scenarios override
        /// producer scenarios, and rule output data overrides both. Descriptions with null, a blank
        /// name or a null Type are skipped.
        /// </summary>
        public static Dictionary<string, DataDescription> GetAllDataNames(IFormSurface surface)
        {
            var formDataProducers = surface.FilterChildren<ISilverFormDataProducer>();
            Dictionary<string, DataDescription> desc = new Dictionary<string, DataDescription>();

            List<OutcomeScenarioData> scens = formDataProducers.SelectMany(p => p.OutcomeScenarios ?? new OutcomeScenarioData[0]).ToList();
            scens.AddRange(surface.GetOutcomeScenarios() ?? new OutcomeScenarioData[0]);

            foreach (var scen in scens)
            {
                if (scen.OutputData != null && scen.OutputData.Length != 0)
                {
                    foreach (var dd in scen.OutputData)
                    {
                        if (dd != null && !string.IsNullOrWhiteSpace(dd.Name) && dd.Type != null)
                        {
                            desc[dd.Name] = dd;
                        }
                    }
                }
            }

            foreach (ISilverFormRuleDataProducer producer in surface.FilterChildren<ISilverFormRuleDataProducer>())
            {
                foreach (DataDescription desc2 in producer.RuleOutputData ?? new DataDescription[0])
                {
                    if (desc2 != null && !string.IsNullOrWhiteSpace(desc2.Name) && desc2.Type != null)
                    {
                        desc[desc2.Name] = desc2;
                    }
                }
            }

            return desc;
        }

        /// <summary>
        /// Returns the component itself if it is an IFormContainerEx, otherwise its direct
        /// container if that is one, otherwise moves up one container and repeats. Returns null
        /// when no such container exists up to the root.
        /// </summary>
        public static IFormContainerEx GetContainerForComponent(IFormComponent component)
        {
            while (component != null)
            {
                if (component is IFormContainerEx result)
                {
                    return result;
                }
                if (component.Container is IFormContainerEx formContainerEx)
                {
                    return formContainerEx;
                }
                component = component.Container;
            }
            return null;
        }

        /// <summary>
        /// Empty when the surface has no behavior; otherwise whatever the behavior's validation
        /// returns, called with true.
        /// </summary>
        public static ValidationIssue[] GetValidationIssues(this FormSurface surface)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            IFormBehavior behavior = surface.GetBehavior();
            if (behavior != null)
            {
                issues.AddRange(behavior.RunFormValidation(surface, true));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Return a  FormSurface from the configuration storage
        /// </summary>
        internal static FormSurface GetFormSurfaceById(string formId)
        {
            // A null or empty ID returns null. Missing or empty stored data also returns null,
            // because ReadSurface is called with createNew false.
            if (!string.IsNullOrEmpty(formId))
            {
                byte[] data = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), formId);
                FormSurface surface = data.ReadSurface(formId, false);
                if (surface == null)
                {
                    return null;
                }

                // Designer width and height are copied to the root container only when they are
                // finite numbers. NaN or infinity leaves the loaded requested size as it is.
                if (surface.RootContainer != null && !Double.IsNaN(surface.DesignerWidth) && !Double.IsInfinity(surface.DesignerWidth))
                {
                    surface.RootContainer.RequestedWidth = surface.DesignerWidth;
                }
                if (surface.RootContainer != null && !Double.IsNaN(surface.DesignerHeight) && !Double.IsInfinity(surface.DesignerHeight))
                {
                    surface.RootContainer.RequestedHeight = surface.DesignerHeight;
                }

                // Every component implementing the interface gets BeforeSerializing before the
                // surface is handed back.
                var beforeSerializers = surface.FilterChildren(s => s is IBeforeFormSessionSurfaceSerializing).OfType<IBeforeFormSessionSurfaceSerializing>();
                foreach (IBeforeFormSessionSurfaceSerializing ser in beforeSerializers)
                {
                    ser.BeforeSerializing();
                }
                return surface;
            }
            return null;
        }

        /// <summary>
        /// Shared logger; SaveSurface writes background lookup failures to it.
        /// </summary>
        private static Log LOG = new Log("FormSurface");
    }
}
