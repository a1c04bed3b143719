/*
 * Presents the parent input mapping category's ExposeAs name as an editable string property. The
 * editor class, MVC view and editor data all come from the default editor registered for string,
 * which is looked up once when the property is built. Setting Value writes ExposeAs on the parent
 * and then raises the change notification. CreateGenerator builds the property and registers it
 * with the parent.
 */
namespace  TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    using System.Collections.Generic;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Mapping.InputImpl;
    using TorveNor.Design.Properties;
    
    internal sealed class InputExposeProperty : MappingPropertyGeneratorBase<InputMappingCategory, IInputMapping>
    {
        PropertyEditorAttribute attribute;

        internal InputExposeProperty(InputMappingCategory parent)
            :base(parent, 200, "_expose", "Expose as", "Expose Input")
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
                // Only an editor that is also a data provider supplies editor data, and it is
                // given no instance and a description of a string member; any other editor gives
                // null.
                return attribute is PropertyEditorDataProviderAttribute ? ((PropertyEditorDataProviderAttribute)attribute).GetEditorData(null, new MemberInformation(typeof(string))) : null;
            }
        }
        
        public override object Value
        {
            get
            {
                return parent.ExposeAs;
            }
            set
            {
                // A value that is not a string throws on this cast, while null passes through.
                parent.ExposeAs = (string)value;
                OnValueChanged();
            }
        }


        protected override object GetMappingObject()
        {
            return parent.TestCurrentMapping<ExposeInputMapping>("Expose Input", false, false);
        }

        internal static void CreateGenerator(InputMappingCategory parent)
        {
            parent.AddGenerator(new InputExposeProperty(parent));
        }
    }
}
