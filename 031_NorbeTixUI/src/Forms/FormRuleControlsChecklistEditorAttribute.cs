/*
 * Property editor attribute for the rule's control checklist. It names the editor type and passes
 * one setting to it, ShowOnlyDataProviders, which the constructor turns on. GetEditorData ignores
 * its target and member arguments and returns a dictionary holding only that flag under the key
 * "showOnlyDataProviders".
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Providers;
using System;
using System.Collections.Generic;

namespace NorbeTix.UI.Forms
{
    public sealed class FormRuleControlsChecklistEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FormRuleControlsChecklistEditorAttribute()
            : base("NorbeTix.UI.Forms.FormRuleControlsChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
        {
            this.ShowOnlyDataProviders = true;
            
        }

        bool showOnlyDataProviders;
        public bool ShowOnlyDataProviders
        {
            get { return this.showOnlyDataProviders; }
            set { this.showOnlyDataProviders = value; }
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<String, Object> returnValue = new Dictionary<String, Object>();
            returnValue["showOnlyDataProviders"] = this.showOnlyDataProviders;

            return returnValue;
        }
    }
}
