/*
 * Report field selector editor that sends the editor a report context id and an image-loader flag.
 * The id is read at edit time from a string property of the edited object, named in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    public class ReportFieldSelectorEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Holds the last id read; it is returned again whenever a later lookup finds nothing.
        /// </summary>
        string reportContextId;
        string reportContextIDProperty;
        bool isImageDataLoader;

        public ReportFieldSelectorEditorAttribute(string reportContextIDProperty, bool isImageDataLoader = false) 
            : base("Silverdark.Editors.ReportFieldSelectorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ReportFieldSelectorEditor")
        {
            this.reportContextIDProperty = reportContextIDProperty;
            this.isImageDataLoader = isImageDataLoader;
        }
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object>()
            {
                {"reportContextId", GetReportContextId(target, member)}, 
                {"isImageDataLoader", isImageDataLoader}
            };
        }

        /// <summary>
        /// Looks up the named property among static, instance, public and non-public properties and
        /// takes the first exact match. If the name is blank or no property matches, it returns the
        /// previously stored id, which starts as null.
        /// </summary>
        protected virtual string GetReportContextId(object target, MemberInformation member)
        {
            if(!string.IsNullOrWhiteSpace(reportContextIDProperty))
            {
                MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property,
                                                BindingFlags.Static |
                                                BindingFlags.Instance | 
                                                BindingFlags.Public | 
                                                BindingFlags.NonPublic,
                       ((m, c) => (m.Name == (string)c && m is PropertyInfo)), reportContextIDProperty);

                if (members != null && members.Length > 0)
                {
                    PropertyInfo mem = ((PropertyInfo)members[0]);
                    // Throws InvalidCastException if the property's value is not a string.
                    reportContextId = (string)mem.GetValue(target, null);
                }
            }
            return reportContextId;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
