/*
 * Declares a property editor attribute whose parameterless constructor passes the editor type name
 * to the base; the other constructors chain to it, and GetEditorData returns a new empty
 * dictionary on each call.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Editors.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ElementRegistrationPickerEditor : PropertyEditorDataProviderAttribute
    {
        public ElementRegistrationPickerEditor()
            : base("Silverdark.Editors.ElementRegistrationPicker,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {
        }

        /// <summary>
        /// A null elementTypes array is replaced by an empty one before the ElementTypeFilter is
        /// built.
        /// </summary>
        public ElementRegistrationPickerEditor(params ElementType[] elementTypes) 
            : this(new ElementTypeFilter() { Attributes = elementTypes ?? new ElementType[0] }, elementTypes)
        {
        }

        public ElementRegistrationPickerEditor(BaseElementRegistrationFilter filter, params ElementType[] elementTypes)
            : this()
        {

        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object>();
        }

    }
}
