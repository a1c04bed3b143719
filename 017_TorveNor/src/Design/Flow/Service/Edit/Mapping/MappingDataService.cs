/*
 * Stores a mapping choice and its value in an editor's context data, offers search suggestions
 * over a mapping context's data descriptions, and adds new inputs to a mapping context. SetMapping
 * first records the chosen mapping type under a sibling path ending in "__mapping". Depending on
 * that type, it then routes the value through the sequential editor or converts it to a native
 * value. AddInput reads the editor's data description, asks the mapping context to create the
 * input, and stores a select-value piece that points at it.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Flow.Service.Edit.DataDefinitions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.Mapping
{
    /// <summary>
    /// Serializable argument bundle for AddInput; EditorPath addresses the editor node in
    /// EditingContext whose configuration values hold the "dataDescription" entry.
    /// </summary>
    [DataContract]
    public class AddInputParams
    {
        [DataMember]
        public MappingContext MappingContext { get; set; }
        [DataMember]
        public string EditingContext { get; set; }
        [DataMember]
        public string[] EditorPath  { get; set; }
        [DataMember]
        public string StepInputName { get; set; }
        [DataMember]
        public string NewInputName { get; set; }
    }
    
    [AutoRegisterService("MappingDataService", typeof(IMappingDataService))]
    [RegisterUser]
    public class MappingDataService : IMappingDataService
    {
        #region Singleton

        public static IMappingDataService Instance => ServicesHolder.GetService<IMappingDataService>(() => new MappingDataService());
        #endregion

        public void SetMapping(AbstractUserContext userContext, MappingContext mappingContext, string editingContext, string[] path, string mappingType, string value)
        {
            // The type is stored beside the edited node: for path [a, b] the type path becomes [a,
            // b, b__mapping].
            string[] mappingTypePath = path.Concat(new [] { path.Last() + "__mapping" }).ToArray();
            ContextProviderService.Instance.SetValue(userContext, editingContext, mappingTypePath, new DataPair("value", mappingType));
            
            IContextProvider contextProvider = ContextProviderRegistration.Get(editingContext, true, true, false);

            // Null and Ignore carry no value, so only the type is recorded; any type other than
            // the two handled below also ends up storing only the type.
            if (mappingType == "Null" ||
                mappingType == "Ignore")
                return;

            // The value node is the last child of the snapshot at path, and its name extends path
            // to address where the value is written.
            ContextProviderNode node = ContextProviderService.Instance.GetPartialSnapshot(userContext, editingContext, path).Children.Last();
            string[] valuePath = path.Concat(new[] { node.Node.Name }).ToArray();

            // The "type" configuration on the mapping-type node gives the full type name that a
            // Constant value is converted to.
            string type = contextProvider.GetEditorConfigurationValue<string>(mappingTypePath, "type");

            if (mappingType == "Select From Flow")
            {
                SequentialService.Instance.SetFromPath(userContext, mappingContext, editingContext,  valuePath , value);
            }
            else if (mappingType == "Constant")
            {
                System.Type valueType = TypeUtilities.FindTypeByFullName(type, true);
                // Only the first item of the conversion result is written as the value.
                object nativeValue = IntersectionEditorExtenders.ConvertToNativeType(value, valueType).Item1;
                ContextProviderService.Instance.SetValue(userContext, editingContext, valuePath, new DataPair("value", nativeValue));
            }
        }

        public DataPair[] GetSuggestions(AbstractUserContext userContext, MappingContext mappingContext, string searchString, int maxLevels)
        {
            mappingContext.Deconstruct(out MappingContextType _, out string _, out string _);

            // Matches are limited to Read-type descriptions at most maxLevels deep and are
            // returned as DataPairs.
            return DataUtilities.SearchDataDescriptions(mappingContext.GetDataDescriptions(), searchString, maxLevels, DataDescriptionType.Read).ToDataPairs().ToArray();
        }

        public void AddInput(AbstractUserContext userContext, AddInputParams param)
        {
            DataDescription dataDescription = DataPair.GetValue<DataDescription>(ContextProviderService.Instance.GetPartialSnapshot(userContext, param.EditingContext, param.EditorPath).EditorConfigurationValues, "dataDescription");

            // The mapping context reports both the created description and whether the input data
            // definitions changed.
            var tuple = param.MappingContext.AddInput(dataDescription, param.NewInputName);

            var dd = tuple.createdDataDescription;

            // When no description was created, the editor value is left as it was.
            if (dd != null)
            {
                var svp = new SelectValuePiece(dd, dd.Name);

                ContextProviderService.Instance.SetValue(userContext, param.EditingContext, param.EditorPath, new DataPair("value", svp));

                // The data-definitions editor is notified only when the inputs actually changed.
                if (tuple.inputDataChanged)
                    DataDefinitionsEditorMessage.SendMe();
            }
        }
    }
}
