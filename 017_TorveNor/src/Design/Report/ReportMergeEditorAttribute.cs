/*
 * A property attribute that attaches the ReportMergeTextEditor to a property. Through
 * GetEditorData, it also passes that editor the value of another named property of the edited
 * object as "ReportContextId".
 */
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report
{
    public class ReportMergeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private string reportContextIdProperty;

        /// <summary>
        /// The base receives the editor's assembly-qualified type name and a short editor key.
        /// </summary>
        public ReportMergeEditorAttribute()
            : base("Silverdark.Designers.Reports.Controls.ReportMergeTextEditor,silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ReportMergeTextEditor")
        {
        }

        /// <summary>
        /// Names the property of the edited object whose value becomes the report context id. The
        /// parameterless constructor leaves this name null.
        /// </summary>
        public ReportMergeEditorAttribute(string reportContextIdProperty)
            : this()
        {
            this.reportContextIdProperty = reportContextIdProperty;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // The value is read from the target at the moment editor data is requested, so it
            // reflects the object's current state.
            return new System.Collections.Generic.Dictionary<string, object>
                       {
                           {"ReportContextId", DataUtilities.GetValue(target, reportContextIdProperty, false, true)}
                       };
        }
    }
}
