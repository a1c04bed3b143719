/*
 * Describes how one column is validated: its column number, whether empty values are allowed, a
 * fallback value and an expected type. It also offers three static checks that each take settings
 * and a cell string. IsConvertible tests whether the text parses as the expected type.
 * PassesNullChecks rejects empty text when nulls are forbidden. RequiresValueForNull tells when an
 * empty cell should get a default. The checks share no state, so callers may run them in any
 * order.
 */
using System;
using TorveNor.Design.Properties;

namespace CSVModifier.HelperClass
{
    public class ColumnValidator
    {
        public override string ToString()
        {
            // Column 3 with nulls forbidden, type Int and default "0" yields "3 - Not Null, Int,
            // 0"; a blank or whitespace default drops the last part.
            return Column.ToString() + " - " + (NullsAllowed ? string.Empty : "Not ") + "Null, " + TypeExpected.ToString() + (string.IsNullOrWhiteSpace(DefaultValueIfNull) ? "" : ", " + DefaultValueIfNull);
        }
         [PropertyClassification(1, "Nulls Allowed", "Validation")]
         public bool NullsAllowed { get; set; }
         [PropertyClassification(2, "Default Value", "Validation")]
         public string DefaultValueIfNull { get; set; }
         [PropertyClassification(3, "Expected Type", "Validation")]
         public ValidationType TypeExpected { get; set; }
         [PropertyClassification(0, "Column Number", "Validation")]
         public int Column { get; set; }

         public static bool IsConvertible(ValidationType typeExpected, string value)
         {
             switch (typeExpected)
             {
                 case ValidationType.String:

                     return true;
                 case ValidationType.Boolean:
                     bool boolValue = false;
                     return bool.TryParse(value, out boolValue);
                 // Decimal text is checked with float parsing, so what is accepted follows float's
                 // rules and the current culture.
                 case ValidationType.Decimal:
                     float floatValue = 0;
                     return float.TryParse(value, out floatValue);
                 case ValidationType.Int:
                     int intValue = 0;
                     return int.TryParse(value, out intValue);
                 case ValidationType.DateTime:
                     DateTime dateTime=default(DateTime);
                     return DateTime.TryParse(value, out dateTime);
                 default:
                     return false;
             }  
         }

         public static bool PassesNullChecks(bool? nullsAllowed, string value)
         {
             // Only the empty string counts as missing, so null or whitespace text passes, and a
             // null nullsAllowed is treated as allowed.
             if (nullsAllowed == false && value == string.Empty)
             {
                 return false;
             }
             return true;
         }

         public static bool RequiresValueForNull(string defaultValue, string value)
         {
             // Only an exact string.Empty value counts as empty here, so a null or whitespace cell
             // never asks for the default.
             if (value == string.Empty && defaultValue != string.Empty)
             {
                 return true;
             }
             else
             {
                 return false;
             }
         }
    }
}
