/*
 * Supplies a report field selector editor with its data: GetEditorData asks GetReportContextId for
 * an id read from a named property of the edited object and returns it beside the image loader
 * flag. The id read is kept in a field, so a later call whose lookup finds nothing returns the
 * last id this attribute instance read.
 */
namespace TorveNor.Design.Properties
{
    using System.Collections.Generic;
    using TorveNor.Design.Properties.Attributes;

    /// <summary>
    /// Attribute for the ReportFieldSelector editor.
    /// </summary>
    public class ReportFieldSelectorEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Last id read from the target; null until a lookup succeeds.
        /// </summary>
        private string reportContextId;
        private string reportContextIDProperty;
        private bool isImageDataLoader;

        /// <summary>
        /// Default editor attribute.
        /// </summary>
        public ReportFieldSelectorEditorAttribute(
            string reportContextIDProperty, 
            bool isImageDataLoader = false)
            : base("Silverdark.Editors.ReportFieldSelectorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ReportFieldSelectorEditor")
        {
            this.reportContextIDProperty = reportContextIDProperty;
            this.isImageDataLoader = isImageDataLoader;
        }

        /// <summary>
        /// Gets the editor data.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="member">The member.</param>
        /// <returns></returns>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = new Dictionary<string, object>();
            data["reportContextId"] = this.GetReportContextId(target, member);
            data["isImageDataLoader"] = this.isImageDataLoader;
            return data;
        }

        /// <summary>
        /// Gets the report context id.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetReportContextId(object target, MemberInformation member)
        {
            if (!string.IsNullOrWhiteSpace(this.reportContextIDProperty))
            {
                // Matches by exact name among properties only, public or not, instance or static;
                // fields are not searched, and target must be non-null here.
                var matches = target.GetType().FindMembers(System.Reflection.MemberTypes.Property, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static, new System.Reflection.MemberFilter((m, c) => m.Name == (string)c && m is System.Reflection.PropertyInfo), this.reportContextIDProperty);

                if (matches != null && matches.Length > 0)
                {
                    // With several matches only the first is used; its value must be a string or
                    // null, or the cast throws.
                    System.Reflection.PropertyInfo prop = (System.Reflection.PropertyInfo)matches[0];
                    this.reportContextId = (string)prop.GetValue(target, null);
                }
            }

            // With a blank property name or no match this is the cached value, for example null on
            // a first call.
            return this.reportContextId;
        }

        /// <summary>
        /// Gets for specified types.
        /// </summary>
        /// <returns></returns>
        public System.Type[] GetForTypes()
        {
            return new System.Type[] { typeof(string) };
        }
    }
}
