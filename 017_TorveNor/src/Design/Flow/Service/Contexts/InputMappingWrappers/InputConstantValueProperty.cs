/*
 * Supplies the value editor for an input mapping whose source is a constant. The constructor looks
 * up a default editor for the input's native type, and the editor name properties report that
 * editor's names, or an empty string when none was found. Reads and writes of Value go straight to
 * the parent category's ConstantValue, and each write then raises the value-changed notification.
 * Sub-context editing is not offered, so those two overrides throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Internal;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    /// <summary>
    /// The value editor of a "Constant" input mapping; the editor is the default editor of the
    /// input's type.
    /// </summary>
    internal sealed class InputConstantValueProperty : MappingPropertyGeneratorWithContextGenerator<InputMappingCategory, IInputMapping>
    {
        private PropertyEditorAttribute attribute;

        internal InputConstantValueProperty(InputMappingCategory parent) : base(parent, 200, "_constant", "Value", "Constant")
        {
            Type nativeType = DataUtilities.GetNativeType(this.parent.Data);
            // When no native type can be resolved, attribute stays null and both editor names
            // report an empty string.
            if (nativeType != null)
            {
                // A list input is matched on its array type: an input of native type string marked
                // IsList looks up the editor for string[], so the whole list gets one editor.
                this.attribute = DefaultEditorRegistry.GetEditorForType(this.parent.Data.IsList ? nativeType.MakeArrayType() : nativeType);
            }
        }

        public override string EditorClassName
        {
            get { return this.attribute != null ? attribute.ClassName : string.Empty; }
        }

        public override string MvcViewName
        {
            get { return this.attribute != null ? attribute.MvcViewName : string.Empty; }
        }

        public override IDictionary<string, object> EditorData
        {
            get { return null; }
        }

        public override object Value
        {
            get
            {
                return parent.ConstantValue;
            }
            set
            {
                parent.ConstantValue = value;
                // The notification follows the write, so listeners that read Value back see the
                // new constant.
                this.OnValueChanged();
            }
        }

        protected override IContextProvider CreateContextInternal(IContextProvider parent)
        {
           throw new NotSupportedException();
        }

        protected override void SubContextEditCompleted(IInputMapping[] mappings)
        {
            throw new NotSupportedException();
        }

        internal static void CreateGenerator(InputMappingCategory parent)
        {
            parent.AddGenerator(new InputConstantValueProperty(parent));
        }
    }
}
