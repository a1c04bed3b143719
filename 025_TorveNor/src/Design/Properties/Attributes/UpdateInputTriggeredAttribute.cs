/*
 * Supplies editor data for an update-inputs trigger editor: a "values" integer, a link label and,
 * when set, a height. The integer is read at call time from a named property of the target object.
 * Without a property name, it is the fixed value given to the constructor.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class UpdateInputTriggeredAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_TYPE_NAME = "NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        private const string MVC_EDITOR_NAME = "UpdateRuleDataTriggerEditor";
        private string propertyname;
        private int value;
        /// <summary>
        /// This label is used unless the two-argument constructor replaces it.
        /// </summary>
        private string linkName = "Update Inputs";

        public UpdateInputTriggeredAttribute() : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME)
        {  }
        public UpdateInputTriggeredAttribute(int value) : this()
        {
            this.value = value;
        }

        public UpdateInputTriggeredAttribute(string property) : this()
        {
            this.propertyname = property;
        }

        public UpdateInputTriggeredAttribute(string property, string linkName) : this(property)
        {
            this.linkName = linkName;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            data["values"] = GetValues(target, member);

            data["linkName"] = linkName;

            if (Height.HasValue)
                data["height"] = Height;

            return data;
        }

        /// <summary>
        /// A non-blank property name with a non-null target takes precedence; otherwise the
        /// constructor value is returned, which is 0 when the int constructor was not used.
        /// </summary>
        protected virtual int GetValues(object target, MemberInformation member)
        {
            if(!String.IsNullOrWhiteSpace(propertyname) && target != null)
            {
                // Looks for a public or non-public instance property whose name matches exactly
                // and uses the first match; if none is found, it throws.
                System.Reflection.MemberInfo[] prop = target.GetType().FindMembers(
                    System.Reflection.MemberTypes.Property,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                    (m, c) => m.Name == (string)c && m is System.Reflection.PropertyInfo,
                    this.propertyname);
                if (ArrayUtilities.IsEmpty(prop))
                    throw new Exception(String.Format("No member '{0}' found on type '{1}'", propertyname, target.GetType().FullName));
                System.Reflection.PropertyInfo info = (System.Reflection.PropertyInfo)prop[0];

                // The result is unboxed to int, so a property of another type, such as long,
                // throws InvalidCastException and a null value throws NullReferenceException.
                return (int)info.GetValue(target, null);
            }

            return this.value;
        }
    }
}
