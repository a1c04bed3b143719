/*
 * Selects the defined-type editor for string properties and supplies no editor data; GetEditorData
 * returns null rather than an empty dictionary.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class DefinedTypeEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        public DefinedTypeEditorAttribute() : base("Silverdark.Editors.DefinedTypeEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DefinedTypeEditor") { }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return null;
        }

        /// <summary>
        /// Runtime selection offers this editor for string properties.
        /// </summary>
        public System.Type[] GetForTypes()
        {
            return new Type[] { typeof(String) };
        }
    }
}
