/*
 * Marks a property so the designer opens it with an editor named by an assembly-qualified type
 * name and the key "ParametersProcedureEditor", and passes that editor one flag,
 * "DisabledSetValue".
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Properties.Attributes
{
    public class ProcedureParametersEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Stays false unless the bool constructor is used, so the parameterless form reports
        /// DisabledSetValue as false.
        /// </summary>
        private bool disabledSetValue = false;

        public ProcedureParametersEditorAttribute()
            : base("Silverdark.Editors.ParametersProcedureEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ParametersProcedureEditor")
        {
        }

        public ProcedureParametersEditorAttribute(bool disabledSetValue)
           : base("Silverdark.Editors.ParametersProcedureEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ParametersProcedureEditor")
        { 
            this.disabledSetValue = disabledSetValue; 
        }
        /// <summary>
        /// Builds a new dictionary on each call, holding only the flag; target and member are not
        /// read, so every property with this attribute gets the same data.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["DisabledSetValue"] = disabledSetValue;
            return result;
        }
    }
}
