/*
 * Works out the display label of an editable property. GetLabel uses the property's
 * RuntimeEditableNameAttribute when one is present. With type Constant, the attribute's Name is
 * the label; with any other type, Name identifies another property on the target, and that
 * property's string value becomes the label. Without the attribute, the label is the property name
 * split on camel case, prefixed with the filter's name when the target is a report filter.
 */
using System;
using System.Linq;
using TorveNor.Design.Properties;
using System.Reflection;

namespace TorveNor.Design.Report.Service.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class RuntimeEditableNameAttribute : Attribute
    {
        /// <summary>
        /// Depending on type, name is either the label itself or the name of a property on the
        /// target.
        /// </summary>
        public RuntimeEditableNameAttribute(string name, RuntimeEditableNameType type)
        {
            this.name = name;
            this.type = type;
        }

        private string name;
        public string Name
        {
            get { return this.name; }
        }

        private RuntimeEditableNameType type;
        public RuntimeEditableNameType Type
        {
            get { return this.type; }
        }

        public static RuntimeEditableNameAttribute Of(MemberInfo mi)
        {
            // Inherited attributes count too. Because multiple instances are allowed, only the
            // first one returned is used.
            Attribute[] attributes = Attribute.GetCustomAttributes(mi, typeof(RuntimeEditableNameAttribute), true);

            if (attributes != null && attributes.Length > 0)
                return attributes[0] as RuntimeEditableNameAttribute;

            return null;
        }

        public static string GetLabel(object target, PropertyInfo mainProperty)
        {
            string name = mainProperty.Name;
            // RuntimeEditableName
            if (mainProperty != null)
            {
                RuntimeEditableNameAttribute attr = RuntimeEditableNameAttribute.Of(mainProperty);
                // If the attribute isn't defined on the property the label is built from the property name
                PropertyClassificationAttribute classificationAttribute = PropertyClassificationAttribute.Of(mainProperty);
                if (attr == null)
                {
                    if (target is IReportFilter)
                    {
                        //Check for override
                        if (classificationAttribute != null && !string.IsNullOrEmpty(classificationAttribute.OverridePropertyName))
                        {
                            name = classificationAttribute.OverridePropertyName;
                        }

                        return (target as IReportFilter).Name + " - " + StringUtils.SplitCamelCaseString(name);
                    }
                    else
                    {
                        return StringUtils.SplitCamelCaseString(name);
                    }
                }

                // We should use the static name if one is defined
                if (attr.Type == RuntimeEditableNameType.Constant)
                {
                    // For a Constant attribute, Name is the label itself.
                    return attr.Name;
                }
                else
                {
                    // The name is based on another property
                    PropertyInfo pi = target.GetType().GetProperty(attr.Name);
                    if (pi == null)
                        throw new LoggedException("could not find property " + attr.Name + " on " + target);

                    return pi.GetValue(target) as string;
                }
            }
            else
            {
                throw new LoggedException("could not find property " + name);
            }
        }
    }
}
