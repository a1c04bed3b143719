/*
 * Marks a property for a procedure-parameters editor by passing the base class an editor type
 * string and a short editor name, then hands that editor a single setting, DisabledSetValue,
 * through GetEditorData.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Editor for Procedure parameters.
    /// </summary>
    public class ProcedureParametersEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Stays false unless the bool constructor sets it.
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
        /// Builds a new dictionary on each call; its content depends only on the flag fixed at
        /// construction, not on target or member.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary["DisabledSetValue"] = disabledSetValue;
            return dictionary;
        }
    }
}
