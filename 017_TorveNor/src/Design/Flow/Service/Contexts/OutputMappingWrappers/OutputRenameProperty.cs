/*
 * Exposes an output mapping category's new name as an editable string property. The editor class,
 * view name and editor data all come from the default editor registered for string. Reads and
 * writes go through the parent's NewName, and each write raises the value-changed notification.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    internal sealed class OutputRenameProperty : MappingPropertyGeneratorBase<OutputMappingCategory, IOutputMapping>
    {
        private readonly PropertyEditorAttribute attribute;

        internal OutputRenameProperty(OutputMappingCategory parent) : base(parent, 200, "_rename", "Name", "Rename")
        {
            attribute = DefaultEditorRegistry.GetEditorForType(typeof(string));
        }

        public override string EditorClassName
        {
            get 
            {
                return attribute.ClassName;
            }
        }

        public override string MvcViewName
        {
            get
            {
                return attribute.MvcViewName;
            }
        }

        public override IDictionary<string, object> EditorData
        {
            get
            {
                // Editor data exists only when the string editor's attribute also provides data;
                // otherwise the editor receives null.
                if (!(attribute is PropertyEditorDataProviderAttribute))
                {
                    return null;
                }
                return (attribute as PropertyEditorDataProviderAttribute).GetEditorData(null, new MemberInformation(typeof(string)));
            }
        }

        public override object Value
        {
            get
            {
                return parent.NewName;
            }
            set
            {
                // The as cast stores null for any non-string value instead of throwing, and
                // OnValueChanged runs after the parent is updated.
                parent.NewName = value as string;
                OnValueChanged();
            }
        }

        protected override object GetMappingObject()
        {
            // The mapping object comes from the parent's TestCurrentMapping, typed as
            // RenameOutputMapping under the "Rename" name.
            return parent.TestCurrentMapping<RenameOutputMapping>("Rename", false, false);
        }

        internal static void CreateGenerator(OutputMappingCategory parent)
        {
            parent.AddGenerator(new OutputRenameProperty(parent));
        }
    }
}
