/*
 * Property or field attribute that selects an element picker editor through a fixed type name
 * string passed to its base. Every constructor chains to the parameterless one, and GetEditorData
 * returns a new, empty dictionary on each call.
 */
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Editors.Attributes
{
    /// <summary>
    /// Editor For the Picker Editor
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple = false)]
    public class ElementRegistrationPickerEditor : PropertyEditorDataProviderAttribute
    {
        public ElementRegistrationPickerEditor() : base("Welnotec.Editors.ElementRegistrationPicker,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null") { }
        
        /// <summary>
        /// A null elementTypes becomes an empty array before the filter is built, so this filter's
        /// Attributes is never null.
        /// </summary>
        public ElementRegistrationPickerEditor(params ElementType[] elementTypes) : this(new ElementTypeFilter { Attributes = elementTypes ?? new ElementType[0] }, elementTypes)
        {
        }

        public ElementRegistrationPickerEditor(BaseElementRegistrationFilter filter, params ElementType[] elementTypes) : this()
        {
        }
        
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object>();
        }
    }
}
