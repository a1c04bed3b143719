/*
 * Select-list editor that shows a nullable boolean as three fixed strings. Through TypeOverride
 * the editor works with a string value. Convert maps between the boolean and those strings in both
 * directions, and IgnoreNulls is always sent to the editor.
 */
using System;
using System.Collections.Generic;


namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Used for silverpart properties, handles converting NULL to TRUE, FALSE and NULL
    /// </summary>
    public class SilverPartPropertyEditorAttribute : SelectStringEditorAttribute
    {
        /// <summary>
        /// This uses the fixed-array base constructor, so the third argument is labelAtTop. The
        /// list keeps the order null, true, false.
        /// </summary>
        public SilverPartPropertyEditorAttribute(string nullString, string trueString, string falseString) : base(new string[] { nullString, trueString, falseString },SelectStringEditorType.DropdownList, false)
        {
            this.NullString = nullString;
            this.TrueString = trueString;
            this.FalseString = falseString;
        }

        public string NullString { get; set; }
        public string TrueString { get; set; }
        public string FalseString { get; set; }

        public override Type TypeOverride
        {
            get
            {
                return typeof(string);
            }
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            return base.GetValues(target,member);
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Builds on the base data, then forces IgnoreNulls to true.
            Dictionary<string, object> editorData = base.GetEditorData(target,member);
            editorData["IgnoreNulls"] = true;
            return editorData;
        }

        public override object Convert(Type targetType, object value)
        {
            // A string maps to true or false when it equals TrueString or FalseString. Any other
            // string, NullString included, maps to null.
            if (targetType == typeof(bool?) && value != null && value.GetType() == typeof(string))        
            {
                bool? newValue = null;

                string stringValue = value as string;
                if (stringValue == TrueString)
                    newValue = true;
                if (stringValue == FalseString)
                    newValue = false;

                return newValue;
            }
            else if (targetType == typeof(string))
            {
                // Starts from NullString, so null or an unmatched value type shows the null
                // option.
                string newValue = NullString;
                if (value != null && value.GetType() == typeof(bool?))
                {
                    newValue = ((bool?)value).Value ? TrueString : FalseString;
                }
                // A boxed bool maps to its string; for example, true gives TrueString.
                if (value != null && value.GetType() == typeof(bool))
                {
                    newValue = ((bool)value) ? TrueString : FalseString;
                }
                return newValue;
            }
            else
            {
                // Other target types pass through unchanged.
                return base.Convert(targetType, value);
            }
        }
    }
}
