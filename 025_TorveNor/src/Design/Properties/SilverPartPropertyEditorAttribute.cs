/*
 * Edits a nullable boolean as a choice of three strings, listed in the order null, true, false,
 * and converts between them.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties
{
  [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
  public class SilverPartPropertyEditorAttribute : SelectStringEditorAttribute
    {
        public SilverPartPropertyEditorAttribute(string nullString, string trueString, string falseString) : base(new string[] { nullString, trueString, falseString })
        {
            NullString = nullString;
            TrueString = trueString;
            FalseString = falseString;
        }

        public string NullString { get; set; }
        public string TrueString { get; set; }
        public string FalseString { get; set; }

        /// <summary>
        /// The editor works with string values whatever the member's declared type is.
        /// </summary>
        public override System.Type TypeOverride
        {
            get
            {
                return typeof (string);
            }
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            return base.GetValues(target, member);
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var ret = base.GetEditorData(target, member);
            // IgnoreNulls is always set, whatever the base attribute holds.
            ret["IgnoreNulls"] = true;
            return ret;
        }

        public override object Convert(System.Type targetType, object value)
        {
            // A string maps to true when it equals TrueString and to false when it equals
            // FalseString, and anything else gives null. If both strings are equal, false wins
            // because its check runs second.
            if (targetType == typeof (bool?) && value != null && value.GetType() == typeof (string))
            {
                bool? bValue = null;
                string strValue = value as string;
                if (strValue == this.TrueString)
                        bValue = true;
                if (strValue == this.FalseString)
                    bValue = false;
                return bValue;
            }
            // Converting to a string starts from NullString, so null or any non-boolean value
            // shows as NullString, while true and false show as TrueString and FalseString.
            if (targetType == typeof (string))
            {
                string strVal = this.NullString;
                if (value != null && value.GetType() == typeof (bool?))
                {
                    strVal = ((bool?) value).Value ? this.TrueString : this.FalseString;
                }
                if (value != null && value.GetType() == typeof(bool))
                {
                    strVal = (bool)value ? this.TrueString : this.FalseString;
                }
                return strVal;
            }
            // Other target types fall through to the base conversion.
            return base.Convert(targetType, value);
        }
    }
}
