/*
 * Reads and edits PlaceholderData items through a DataDefinitionContext's EditingContext, pairing
 * each one with the inline mapping held by its MappingContext when that context is present.
 * GetAdditionalEditContext builds the editor context in layers: a filtered view of the
 * definition's own provider goes first in a blender, optionally followed by a filtered view of the
 * consumer's input mappings. Each of these wrappers removes its own registration once editing
 * completes. SetDataDefinition depends on that same layering to reach the reflected
 * PlaceholderData behind a registered context id. The remaining methods tidy and validate the
 * list, replace it from reduce-data or sample-set sources, or set mappings keyed by the definition
 * name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Edit.DataDefinitions
{
    public static class DataDefinitionContextExtensions
    {
        /// <summary>
        /// Requires the new value from AddValue to be a PlaceholderData; null or any other type
        /// throws LoggedException. The result carries the inline mapping for the new name, which is
        /// null when there is no MappingContext.
        /// </summary>
        public static DataDefinitionForEdit AddNew(this DataDefinitionContext context)
        {
            var dataDefinition = context.EditingContext.AddValue() as PlaceholderData;
            if (dataDefinition == null)
            {
                throw new LoggedException("Newly added value can not be null");
            }

            return new DataDefinitionForEdit(dataDefinition, context.GetInputInlineMapping(dataDefinition.DataName));
        }

        /// <summary>
        /// With throwIfNotFound false a missing item yields null, which GetAdditionalEditContext
        /// uses as a plain existence check before building any providers.
        /// </summary>
        public static DataDefinitionForEdit GetDataDefinition(this DataDefinitionContext context, bool throwIfNotFound = true)
        {
            var dataDefinition = context.EditingContext.GetItem<PlaceholderData>();
            if (dataDefinition == null)
            {
                if (throwIfNotFound)
                    throw new LoggedException("Data Definition is not found");
                else
                    return null;
            }

            return new DataDefinitionForEdit(dataDefinition, context.GetInputInlineMapping(dataDefinition.DataName));
        }

        /// <summary>
        /// Method creates specific browser context, which is suited to display and edit the data definition.
        /// The reason for creating specific browser context is beacuse the context consists of two different 
        /// object: Placeholder data stores name, type and if it's an array. Inline mapping is stored inside mapping context.
        /// Inside the method, these two data are combined into one object.
        /// </summary>
        /// <returns></returns>
        public static EditDataDefinitionContext GetEditDataDefinitionContext(this DataDefinitionContext context)
        {
            return new EditDataDefinitionContext(context);
        }

        public static string GetAdditionalEditContext(this DataDefinitionContext context)
        {
            // EditingContext deconstructs into the owning context id, the property path and an
            // optional index; a null index is treated as 0 when the property context is created
            // below.
            var (contextId, propertyPath, index) = context.EditingContext;

            // When there is no current data definition, nothing is registered and callers receive
            // null instead of a context id.
            if (context.GetDataDefinition(false) == null)
                return null;

            var blenderProvider = new BlenderContextProvider();
            // A context is created for the indexed property, and its registered provider is then
            // wrapped so the editor hides the name, type and array fields. This filtered provider
            // must be added first, because SetDataDefinition reads it back as the blender's
            // provider at index 0.
            var parentContextId = ContextProviderService.Instance.CreateContextForPropertyWithIndex(UserContextHolder.GetCurrent(), contextId, propertyPath, index ?? 0);
            blenderProvider.AddProvider(FilterDataDefinitionContextForEditor(ContextProviderRegistration.Get(parentContextId, true, true, false)));

            // Input mapping values are only blended in when a mapping context exists and
            // EditInputs is Additional. GetInputValueContext can still return null when the
            // mapping has no input provider, and in that case the blender holds the filtered
            // definition alone.
            if (context.MappingContext != null && context.EditInputs == EditInputsType.Additional)
            {
                var valueContextProvider = context.GetInputValueContext();
                if (valueContextProvider != null)
                {
                    blenderProvider.AddProvider(valueContextProvider);
                }
            }

            // Once editing completes, the blender unregisters itself. The returned id is the one
            // by which ContextProviderRegistration.Get can later resolve this blender.
            blenderProvider.AfterEditComplete += OnDataDefinitionProviderComplete;
            return ContextProviderRegistration.RegisterContext(blenderProvider);
        }

        /// <summary>
        /// Filters data definition context merged with folder providers so it contains only attributes
        /// </summary>
        /// <param name="contextProvider"></param>
        /// <returns></returns>
        private static FilteredContextProvider FilterDataDefinitionContextForEditor(IContextProvider contextProvider)
        {
            var skipProperties = new String[] {nameof(DataDefinitionForEdit.DataName), nameof(DataDefinitionForEdit.DataType), nameof(DataDefinitionForEdit.IsArray)};

            // The predicate keeps null, root and top-level paths and tests only the second segment
            // against the skipped names. For example, ["X","DataName"] and ["X","DataName","Y"]
            // are both hidden, while ["X","Label"] stays visible.
            var filtered = new FilteredContextProvider((cp, p) => p == null || p.Length <= 1 || ! skipProperties.Contains(p[1]), contextProvider, false);
            filtered.AfterEditComplete += OnDataDefinitionProviderComplete;

            return filtered;
        }

        /// <summary>
        /// Sets data definition name and type of the underlying object.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="isList"></param>
        /// <returns>Updated instance of the underlying placeholder data object</returns>
        public static PlaceholderData SetDataDefinition(this DataDefinitionContext context, string name, DecisionsType type, bool isList)
        {
            // Two objects are changed: the item held by EditingContext and the PlaceholderData
            // that the registered editor provider reflects over. Both must exist, or the method
            // throws before either one is touched.
            if (context.EditingContext == null)
                throw new ArgumentNullException(nameof(context.EditingContext));
            if (String.IsNullOrEmpty(context.ItemContextId))
                throw new ArgumentNullException(nameof(context.ItemContextId));

            var dataDef = context.EditingContext.GetItem<PlaceholderData>();
            if (dataDef == null)
                throw new LoggedException("Data Definition is not found");

            // update dataDef settings
            dataDef.DataName = name;
            dataDef.DataType = type;
            dataDef.IsArray = isList;
            // The updated item is written back explicitly through SetItemValue rather than relying
            // on the in-place edits above.
            context.EditingContext.SetItemValue(dataDef);

            // update backed dataDef object
            var contextId = context.ItemContextId;
            // Walks the layout built by GetAdditionalEditContext: a blender, whose first provider
            // is a FilteredContextProvider, wrapping a ReflectionContextProvider, whose target is
            // a PlaceholderData. Any other shape throws a LoggedException naming the context id.
            var blenderProvider = ContextProviderRegistration.Get(contextId, true, true, false) as BlenderContextProvider;
            if (blenderProvider == null)
                throw new LoggedException($"No {nameof(BlenderContextProvider)} found by context Id: {contextId}");
            var filteredProvider = blenderProvider.GetProviders()[0] as FilteredContextProvider;
            if (filteredProvider == null)
                throw new LoggedException($"No {nameof(FilteredContextProvider)} found by context Id: {contextId}");
            var reflectionProvider = filteredProvider.WrappedContext as ReflectionContextProvider;
            if (reflectionProvider == null)
                throw new LoggedException($"No reflection context provider wrapped by filter context Id: {contextId}");
            var backedDataDef = reflectionProvider.Target as PlaceholderData;
            if (backedDataDef == null)
                throw new LoggedException($"DataDefinition is not found in context '{contextId}'");

            backedDataDef.DataName = name;
            backedDataDef.DataType = type;
            backedDataDef.IsArray = isList;

            return backedDataDef;
        }

        /// <summary>
        /// Method creates a branch on mapping context and attches this provider to it.
        /// It allows to manage internal mapping values from within the data definition context.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static FilteredContextProvider GetInputValueContext(this DataDefinitionContext context)
        {
            // MappingContext must be non-null here, since it is dereferenced directly. A null
            // consumer provider makes the method return null so that callers can skip the layer.
            var consumerProvider = context.MappingContext.GetInputMappingContextProvider();
            if (consumerProvider == null)
                return null;

            // Uses the throwing overload, so a missing definition raises LoggedException rather
            // than leaving inputName null.
            var dataDef = context.GetDataDefinition();
            var category = context.MappingContext.GetInputsCategory();
            var inputName = dataDef.DataName;

            // Keeps the inputs category node itself and any path whose second segment equals the
            // definition name after SplitCamelCaseString. Deeper paths under that input are kept
            // too, because only the first two segments are checked. Null paths, other categories
            // and other inputs are all rejected, as is everything when the name is empty.
            var filteredProvider = new FilteredContextProvider((cp, p) =>
                {
                    if (p != null)
                    {
                        if (p.Length == 1 && p[0] == category)
                            return true;

                        if (p.Length > 1 && p[0] == category && !String.IsNullOrEmpty(inputName) && p[1] == inputName.SplitCamelCaseString())
                            return true;
                    }

                    return false;
                }, consumerProvider, false);
            filteredProvider.AfterEditComplete += OnDataDefinitionProviderComplete;

            return filteredProvider;
        }

        /// <summary>
        /// Detaches itself before unregistering, so each provider is released at most once. A null
        /// sender or a blank ContextID leaves the registration untouched.
        /// </summary>
        private static void OnDataDefinitionProviderComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null)
                return;
            sender.AfterEditComplete -= OnDataDefinitionProviderComplete;
            if (! String.IsNullOrWhiteSpace(sender.ContextID))
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
        }

        /// <summary>
        /// A null list from GetList falls back to an empty array, so callers receive an empty
        /// result instead of null.
        /// </summary>
        public static DataDefinitionForEdit[] GetDataDefinitions(this DataDefinitionContext context)
        {
            return context.EditingContext.GetList<PlaceholderData>()?
                          .Select(d => new DataDefinitionForEdit(d, context.GetInputInlineMapping(d.DataName))).ToArray() ??
                   (new PlaceholderData[0]).Select(d => new DataDefinitionForEdit(d, context.GetInputInlineMapping(d.DataName))).ToArray();
        }

        /// <summary>
        /// Method creates a merged browser context of editing dataDefinition and adjacent ones, so it can be applied to
        /// reduce data step arguments.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="folderId">The same folder in which current editing dataDefinition is placed</param>
        /// <returns></returns>
        public static String CreateReduceDataContext(this DataDefinitionContext context, String folderId)
        {
            // The folder must exist, or FolderNotFoundException carries the requested id. The
            // wrapper covers every definition in the list, uses an empty array when there are
            // none, and is registered under a fresh Guid id without an edit-complete handler.
            var folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderId);
            if (folder == null)
                throw new FolderNotFoundException {FolderID = folderId};

            var list = context.EditingContext.GetList<PlaceholderData>() ?? new PlaceholderData[0];
            var wrapper = new ReduceDataContext(folder, list) {CanRenameMapping = ReduceDataContext.CanRenameMappings(context.MappingContext)};
            var id = Guid.NewGuid().ToString();
            return ContextProviderRegistration.RegisterContext(id, new ReflectionContextProvider(wrapper));
        }

        public static void SubmitReduceDataContext(this DataDefinitionContext context, String reduceDataContextId)
        {
            // Resolves the registered wrapper and its form type by id, then replaces the whole
            // list with one non-list, non-nullable definition named after the wrapper. Any earlier
            // definitions are dropped.
            var (wrapper, formType) = ReduceDataContext.GetTypeByContextId(reduceDataContextId, context.MappingContext);
            var dataDef = new PlaceholderData(wrapper.DataName, isList:false, canBeNull:false, dataType:formType);
            context.EditingContext.SetList(new PlaceholderData[] {dataDef});
        }

        public static void Submit(this DataDefinitionContext context)
        {
            // Works on a copy of the list, but mirrors each removal in EditingContext at the same
            // index so both stay aligned. The i-- revisits the shifted item: for ["a","","b"],
            // removing index 1 leaves ["a","b"], and the next pass checks "b" at index 1.
            var list = new List<PlaceholderData>(context.EditingContext.GetList<PlaceholderData>() ?? new PlaceholderData[0]);
            var changed = false;
            var nameUsedList = new List<String>();

            // Check that names are not empty and they don't duplicate each other
            for (var i = 0; i < list.Count; i++)
            {
                var dataDef = list[i];

                // delete empty
                if (string.IsNullOrWhiteSpace(dataDef.DataName))
                {
                    context.EditingContext.RemoveValue(i);
                    list.RemoveAt(i);
                    i--;
                    continue;
                }

                // The Any test also matches the item's own entry, so it holds for every remaining
                // name. Duplicates are instead detected through nameUsedList: the first occurrence
                // is recorded, and later ones are renamed with GetFreeIndexedName against the
                // current names. For ["x","x"], the first "x" is kept and the second gets a free
                // indexed name.
                if (list.Select(d => d.DataName).Any(otherName => object.Equals(otherName, dataDef.DataName)))
                {
                    // Duplicate name. Find diff name and apply it
                    if (nameUsedList.Contains(dataDef.DataName))
                    {
                        dataDef.DataName = StringUtils.GetFreeIndexedName(dataDef.DataName, list.Select(d => d.DataName), false);
                        changed = true;
                    }
                    else
                    {
                        nameUsedList.Add(dataDef.DataName);
                    }
                }
            }

            // Removals were already applied through RemoveValue, so SetList is needed only when a
            // rename happened.
            if (changed)
            {
                context.EditingContext.SetList(list.ToArray());
            }
        }

        public static ValidationIssue[] GetDataDefinitionValidationIssues(this DataDefinitionContext context)
        {
            // Both an index and a context id are required. An index outside the list throws
            // ArgumentOutOfRangeException, while a null list or a null entry at that index yields
            // an empty array.
            var (contextId, _, index) = context.EditingContext;

            if (!index.HasValue)
                throw new ArgumentNullException("Index");
            if (String.IsNullOrEmpty(contextId))
                throw new ArgumentNullException(nameof(contextId));

            var register = new List<ValidationIssue>();
            var list = context.EditingContext.GetList<PlaceholderData>();
            if (list != null)
            {
                if (index < 0 || index >= list.Length)
                    throw new ArgumentOutOfRangeException(nameof(index));
                var issueSource = list[index.Value];
                if (issueSource != null)
                {
                    register.AddRange(GetValidationForItem(list, issueSource));
                }
            }

            return register.ToArray();
        }

        /// <summary>
        /// Collects issues for each non-null definition. Two entries named "x" therefore produce
        /// two Fatal duplicate issues, one for each entry.
        /// </summary>
        public static ValidationIssue[] GetAllValidationIssues(this DataDefinitionContext context)
        {
            if (String.IsNullOrEmpty(context.EditingContext.ContextId))
                throw new ArgumentNullException("contextId");

            var list = context.EditingContext.GetList<PlaceholderData>();
            if (list == null || list.Length == 0)
                return new ValidationIssue[] {};

            var register = new List<ValidationIssue>();
            foreach (var issueSource in list.Where(dd => dd != null))
            {
                register.AddRange(GetValidationForItem(list, issueSource));
            }

            return register.ToArray();
        }

        /// <summary>
        /// Rule issues get the definition name as their Source so they can be matched to it. The
        /// duplicate count includes the item itself, so a count above 1 means at least one other
        /// non-null entry shares the name.
        /// </summary>
        internal static IEnumerable<ValidationIssue> GetValidationForItem(IEnumerable<PlaceholderData> dataDefs, PlaceholderData issueSource)
        {
            var register = ValidationEngine.RunRulesOnObject(issueSource).ToList();
            foreach (var validation in register)
            {
                validation.Source = issueSource.DataName;
            }

            // Check for duplication
            if (dataDefs.Count(dd => dd != null && dd.DataName == issueSource.DataName) > 1)
                register.Add(new ValidationIssue(issueSource.DataName, $"Duplicated name '{issueSource.DataName}'", "", BreakLevel.Fatal));

            return register;
        }

        /// <summary>
        /// The constant is stored on the mapping under the definition's DataName. A missing
        /// definition throws through GetDataDefinition(true).
        /// </summary>
        public static void SetConstantMappingValue(this DataDefinitionContext context, String value)
        {
            if (context.MappingContext == null)
                throw new ArgumentNullException(nameof(context.MappingContext));
            var dataDefinition = context.GetDataDefinition(true);
            if (dataDefinition != null)
            {
                context.MappingContext.SetInputConstantMappingValue(dataDefinition.DataName, value);
            }
        }
        
        /// <summary>
        /// Follows the same pattern as SetConstantMappingValue, but sets the mapping type of the
        /// input named after the current definition.
        /// </summary>
        public static void SetValueMapping(this DataDefinitionContext context, String mappingType)
        {
            if (context.MappingContext == null)
                throw new ArgumentNullException(nameof(context.MappingContext));
            var dataDefinition = context.GetDataDefinition(true);
            if (dataDefinition != null)
            {
                context.MappingContext.SetInputMappingType(dataDefinition.DataName, mappingType);
            }
        }

        /// <summary>
        /// The report id comes from one of two sources: an element-registration-aware mapping
        /// object, or entity extension data whose entity is a Folder. If both apply, the folder
        /// branch runs second and its id wins; if neither applies, LoggedException is thrown.
        /// </summary>
        public static SampleCategory UploadSampleSet(this DataDefinitionContext context, String fileId)
        {
            var mappingObject = context.MappingContext.GetObject();
            string reportId = null;

            if (mappingObject is IElementRegistrationAware erAware)
            {
                ElementRegistration elementRegistration = erAware.GetElementRegistration();
                if (elementRegistration == null)
                    throw new LoggedException($"Element Registration is not retrieved from the object") ;

                reportId = SampleSetHelper.CreateSampleSetForElementRegistration(fileId, elementRegistration);
            }

            if (mappingObject is AbstractEntityExtensionData entityData && entityData.GetEntity() is Folder folder)
            {
                reportId = SampleSetHelper.CreateReportFromCsvFile(fileId, folder.FolderID);
            }

            if (reportId == null)
                throw new LoggedException($"Passed mapping context can not be used to create report from CSV file");
            
            return context.PickSampleSet(reportId);
        }

        /// <summary>
        /// The definitions are replaced by the report's only when EditingContext is an
        /// ArrayEditingContext. The new provider is then attached to the consumer and made its
        /// default inside IgnoreClientEvents, so that assignment raises no client events.
        /// </summary>
        public static SampleCategory PickSampleSet(this DataDefinitionContext context, String reportId)
        {
            var placeholderDatas = SampleSetHelper.GetReportDataDefinitions(reportId);
            if (context.EditingContext is ArrayEditingContext arrayEditingContext)
                arrayEditingContext.SetList(placeholderDatas);

            var sampleSetProvider = new ReportSampleDataProvider(reportId);
            var sampleSetConsumer = context.MappingContext.GetObject<ISampleSetConsumer>(false);
            if (sampleSetConsumer == null)
                throw new LoggedException("There is no sample set consumer in context");

            SampleSetHelper.AddSampleSetProvider(sampleSetConsumer, sampleSetProvider);
            ClientEventsService.IgnoreClientEvents(() =>
            {
                sampleSetConsumer.DefaultSampleSetId = sampleSetProvider.ID;
            });
            
            return sampleSetProvider.Category;
        }

        /// <summary>
        /// Returns null when there is no MappingContext, which lets the definition wrappers be
        /// built without any mapping.
        /// </summary>
        public static InlineMapping GetInputInlineMapping(this DataDefinitionContext context, String inputName)
        {
            var mappingContext = context.MappingContext;
            if (mappingContext == null)
            {
                return null;
            }

            return mappingContext.GetInputInlineMapping(inputName);
        }
    }

    /// <summary>
    /// A member-less DataContract event whose only purpose is to be sent through SendMe.
    /// </summary>
    [DataContract]
    public class DataDefinitionsEditorMessage : IPlatformEvent, ILocalPlatformEvent
    {

        public static void SendMe()
        {
            // Account id and session id both come from the root user context, so the
            // "DataDefinitionsEditorEvent" goes to that root session with an empty message body.
            ClientEventsService.SendEvent(UserContextHolder.GetRootUserContext().GetAccount() .AccountID, UserContextHolder.GetRootUserContext().ClientEventSessionId, "DataDefinitionsEditorEvent", new DataDefinitionsEditorMessage());
        }
    }
}
