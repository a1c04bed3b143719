/*
 * Attribute that attaches a report-field selector editor to a string property. It sends the editor
 * a report context ID and an image-loader flag. The ID is read at editor-data time from a named
 * property on the target.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using System.Reflection;
using System;

namespace TorveNor.Design.Properties {
    public class ReportFieldSelectorEditorAttribute : PropertyEditorDataProviderAttribute {
        private string reportContextId;
        private string reportContextIDProperty;
        private bool isImageDataLoader;
        /// <summary>
        /// Passes an assembly-qualified editor type name and an MVC view name to the base class.
        /// Both are fixed, so only the source property name and the flag vary.
        /// </summary>
        public ReportFieldSelectorEditorAttribute(string reportContextIDProperty, bool isImageDataLoader = false) : 
            base("Silverdark.Editors.ReportFieldSelectorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ReportFieldSelectorEditor") {

            this.reportContextIDProperty = reportContextIDProperty;
            this.isImageDataLoader = isImageDataLoader;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member) {
            Dictionary<string, object> props = new Dictionary<string, object>();
            props["reportContextId"] = GetReportContextId(target, member);
            props["isImageDataLoader"] = isImageDataLoader;
            return props;
        }

        /// <summary>
        /// Finds the named property on the target, public or non-public, instance or static, and
        /// casts its value to string. The result is stored in the field and returned. When the name
        /// is blank or no property matches, the field's current value is returned, which is null
        /// until a read succeeds.
        /// </summary>
        protected virtual string GetReportContextId(object target, MemberInformation member)
        {
            if (!String.IsNullOrWhiteSpace(reportContextIDProperty))
            {
                MemberInfo[] members = target.GetType().FindMembers(
                                            MemberTypes.Property,
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static,
                                            delegate(MemberInfo m, Object c) { return (m.Name == (string)c) && ((m is PropertyInfo)); },
                                            reportContextIDProperty);
                if (members != null && members.Length != 0)
                {

                    PropertyInfo propInfo = (PropertyInfo)members[0];
                    reportContextId = (String)propInfo.GetValue(target, null);
                }
            }
            
            return reportContextId;
        }

        /// <summary>
        /// Returns value types that work with editor
        /// </summary>
        /// <returns></returns>
        public Type[] GetForTypes() {
            // Only string-typed values are listed.
            return new Type[] { typeof(string) };
        }

    }
}
