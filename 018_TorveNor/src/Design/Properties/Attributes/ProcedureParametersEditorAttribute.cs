/*
 * Marks a property for a parameters editor and passes that editor one setting, the
 * disabled-set-value flag, in a single-entry dictionary.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Properties.Attributes
{
    public class ProcedureParametersEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Stays false unless the bool constructor sets it, so the parameterless form always
        /// reports false.
        /// </summary>
        bool disabledSetValue = false;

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
        /// Ignores target and member and builds a new dictionary on each call, holding only the key
        /// DisabledSetValue.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["DisabledSetValue"] = disabledSetValue;
            return dic;
        }

    }
}
