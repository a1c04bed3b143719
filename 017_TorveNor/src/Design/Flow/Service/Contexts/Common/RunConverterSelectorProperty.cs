/*
 * Dropdown property of a run-converter mapping node that lists the converter flows and stores the
 * chosen id in the node's RunFlowId. Setting a different id rebuilds the node's mapping editors
 * through RunConverterBuilder.ChangedFlowId with reset and then raises the value change. Setting
 * the same id again does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.Service.Contexts.Common
{
    /// <summary>
    /// Picks the converter flow of a "Run Converter" mapping from the flows with the converter
    /// behavior. Changing it rebuilds the converter's own mappings.
    /// </summary>
    internal sealed class RunConverterSelectorProperty<TMapping> : MappingPropertyGeneratorBase<MappingCategoryBase<TMapping>, TMapping> where TMapping : class
    {
        private readonly SelectStringEditorAttribute attribute = new SelectStringEditorAttribute(SelectStringEditorType.DropdownList);

        /// <summary>
        /// Sort key 200 places the selector ahead of the generated mapping editors, which start at
        /// 201.
        /// </summary>
        internal RunConverterSelectorProperty(MappingCategoryBase<TMapping> parent, string mappingType) : base(parent, 200, "_converterFlow", "Converter Flow", mappingType)
        {
        }

        public override string EditorClassName
        {
            get { return attribute.ClassName; }
        }

        public override string MvcViewName
        {
            get { return attribute.MvcViewName; }
        }

        /// <summary>
        /// The converter flows are offered by name, with their id as value.
        /// </summary>
        public override IDictionary<string, object> EditorData
        {
            get
            {
                // The editor data is built as for a string member with no target, and then its
                // options entry is set.
                Dictionary<string, object> data = attribute.GetEditorData(target: null, member: new MemberInformation((MemberInfo)typeof(string))) ?? new Dictionary<string, object>();
                // Each option pairs the flow's EntityName with its ComponentRegistrationId, and
                // the list of converter flows is fetched again on every read.
                data["options"] = InputMappingCategory.GetConverterFlows()
                    .Select(er => new TorveNor.ServiceLayer.Services.ContextData.DataPair(er.EntityName, er.ComponentRegistrationId))
                    .ToArray();
                return data;
            }
        }

        public override object Value
        {
            get { return parent.RunFlowId; }
            set
            {
                // A value that is not a string becomes null, which clears the selection and leaves
                // the node with only the selector.
                string flowId = value as string;
                // Returning early keeps a re-sent identical value from wiping the existing
                // mappings.
                if (parent.RunFlowId == flowId)
                {
                    return;
                }
                parent.RunFlowId = flowId;
                // Must come after the assignment, because ChangedFlowId reads RunFlowId.
                RunConverterBuilder.ChangedFlowId(parent, true);
                OnValueChanged();
            }
        }
    }
}
