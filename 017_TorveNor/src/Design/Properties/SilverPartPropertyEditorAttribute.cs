/*
 * A dropdown editor that shows a nullable boolean as one of three given strings and converts
 * between the strings and the boolean. The three strings are passed as a fixed list in the order
 * null, true, false. The list keeps that order, because sorting applies only to values read from a
 * property. IgnoreNulls is always added to the editor data.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
    public class SilverPartPropertyEditorAttribute : SelectStringEditorAttribute
    {
        public SilverPartPropertyEditorAttribute(string nullString, string trueString, string falseString) :
            base(new[] {nullString, trueString, falseString}, SelectStringEditorType.DropdownList, false)
        {
            NullString = nullString;
            TrueString = trueString;
            FalseString = falseString;
        }

        public string NullString { get; set; }
        public string TrueString { get; set; }
        public string FalseString { get; set; }

        public override Type TypeOverride
        {
            get { return typeof(string); }
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            return base.GetValues(target, member);
        }


        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
           Dictionary<string,object> metadata = base.GetEditorData(target, member);
           // IgnoreNulls is forced on here, whatever value the IgnoreNulls property holds.
           metadata["IgnoreNulls"] = true;
           return metadata;
        }

        public override Object Convert(Type targetType, object value)
        {
            // A string equal to TrueString gives true and one equal to FalseString gives false;
            // any other string gives null. If both strings are the same, false wins because it is
            // checked last.
            if (targetType == typeof(bool?) && value != null && value.GetType() == typeof(string))
            {
                bool? result=null;
                string stringValue = value as string;
                if (value as string == TrueString)
                    result = true;
                if (stringValue == FalseString)
                    result = false;
                return result;
            }
            
            // Null, or any value that is not a boolean, gives NullString; true gives TrueString
            // and false gives FalseString.
            if (targetType == typeof(string))
            {
                string result = NullString;
                if (value != null && value.GetType() == typeof(bool?))
                    result = ((bool?) value).Value ? TrueString : FalseString;
                if (value != null && value.GetType() == typeof(bool))
                    result = (bool) value ? TrueString : FalseString;
                return result;
            }

            return base.Convert(targetType, value);
        }
    }
}
