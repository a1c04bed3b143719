using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Edit object of "reduce data": the data definitions given are merged into one new flow data
    /// structure in the folder, and a single data of that type (DataName) takes their place.
    /// </summary>
    [DataContract]
    [ValidationRules]
    public class ReduceDataContext
    {
        /// <summary>
        /// Hidden from the property editor. The new structure is placed in this folder and takes
        /// its namespace.
        /// </summary>
        [PropertyHidden]
        internal readonly Folder Folder;

        /// <summary>
        /// Enumerated only when the type is created, so a lazy sequence is read at submit time.
        /// </summary>
        [PropertyHidden]
        internal readonly IEnumerable<DataDescription> DataDescriptions;

        public ReduceDataContext(Folder folder, IEnumerable<DataDescription> dataDescriptions)
        {
            if (folder == null)
                throw new ArgumentNullException(nameof(folder));
            Folder = folder;
            DataDescriptions = dataDescriptions ?? new DataDescription[0];
        }

        public ReduceDataContext(Folder folder, IEnumerable<PlaceholderData> dataDefinitions)
            : this(folder, (dataDefinitions ?? new PlaceholderData[0]).Select(d => d.ToDataDescription()))
        {
        }

        [DataMember]
        [EmptyStringRule("You must enter a data name.", BreakLevel.Fatal)]
        [PropertyClassification(0, "Data Name", "Settings")]
        public string DataName { get; set; }

        /// <summary>
        /// Name of the new structure; DataName when left empty.
        /// </summary>
        [DataMember]
        [PropertyClassification(1, "Type Name", "Settings")]
        public string TypeName { get; set; }

        /// <summary>
        /// Set by the creator from CanRenameMappings; the option below shows only when it is true.
        /// </summary>
        [PropertyHidden]
        public bool CanRenameMapping { get; set; }

        /// <summary>
        /// Mappings that read one of the merged data are pointed at the same member of DataName.
        /// </summary>
        [DataMember]
        [BooleanPropertyHidden(nameof(CanRenameMapping), false)]
        [PropertyClassification(2, "Update Mappings", "Settings")]
        public bool RenameMappings { get; set; }

        /// <summary>
        /// Mappings can be renamed only in a flow open in an edit session: FlowUtilities renames
        /// the mappings of a Flow, and only a session's flow keeps the change.
        /// </summary>
        public static bool CanRenameMappings(MappingContext mappingContext)
        {
            if (mappingContext == null || string.IsNullOrEmpty(mappingContext.SessionId))
                return false;
            return mappingContext.GetObject() is Flow;
        }

        /// <summary>
        /// Takes the context registered under contextId, stores the structure built from its data
        /// definitions and gives the context with the new type. The registration is removed.
        /// </summary>
        public static (ReduceDataContext context, DecisionsType type) GetTypeByContextId(string contextId, MappingContext mappingContext)
        {
            if (string.IsNullOrEmpty(contextId))
                throw new ArgumentNullException(nameof(contextId));

            var provider = ContextProviderRegistration.Get(contextId, true) as ReflectionContextProvider;
            var context = provider?.Target as ReduceDataContext;
            if (context == null)
                throw new LoggedException($"Context {contextId} is not a reduce data context");
            if (string.IsNullOrWhiteSpace(context.DataName))
                throw new LoggedException("Data name is required");

            var descriptions = context.DataDescriptions.Where(d => d != null && !string.IsNullOrEmpty(d.Name) && d.Type != null).ToArray();
            string typeName = string.IsNullOrWhiteSpace(context.TypeName) ? context.DataName : context.TypeName;

            var structure = new SimpleFlowStructure();
            structure.SetupInitialNamespace(context.Folder);
            structure.DataTypeName = StringUtils.StripInvalidCharactersFromVariableName(typeName);
            structure.EntityName = typeName;
            structure.Children = descriptions.Select((d, i) => new DefinedDataTypeDataMember
            {
                RelationshipName = d.Name,
                RelatedToDataType = d.Type.GetTypeName(),
                IsList = d.IsList,
                AllowNull = d.CanBeNull,
                DisplayOrder = i
            }).ToArray();
            // A type of that name already in the folder's namespace is refused, not overwritten.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), structure);

            DecisionsType type = DataStructureService.GetDecisionsTypeByFullName(structure.DataTypeFullName);
            if (type == null)
                throw new LoggedException($"Type {structure.DataTypeFullName} could not be created");

            if (context.CanRenameMapping && context.RenameMappings)
            {
                var flow = mappingContext.GetObject() as Flow;
                if (flow != null)
                {
                    foreach (var d in descriptions)
                        FlowUtilities.RenameMappings(flow, d.Name, context.DataName + "." + d.Name);
                }
            }

            ContextProviderRegistration.UnregisterProvider(contextId);
            return (context, type);
        }
    }
}
