using System;
using System.Linq;
using TorveNor.Design.Properties;

namespace CSVModifier.HelperClass {
	/// <summary>
	/// Per-column rule for CSV values: null allowance, default value and the type the text must
	/// parse as.
	/// </summary>
	public class ColumnValidator
	{
		/// <summary>
		/// NOTE: Default is NULL NOT ALLOWED
		/// </summary>
		[PropertyClassification(1, "Nulls Allowed", new string[] { "Validation" })]
		public bool NullsAllowed { get; set; }
		[PropertyClassification(2, "Default Value", new string[] { "Validation" })]
		public string DefaultValueIfNull { get; set; }
		[PropertyClassification(3, "Expected Type", new string[] { "Validation" })]
		public ValidationType TypeExpected { get; set; }
		[PropertyClassification(0, "Column Number", new string[] { "Validation" })]
		public int Column { get; set; }
		
		/// <summary>
		///		Turns the validator into a string
		/// </summary>
		/// <returns>returns string of the Column number, nulls allowed, type expected, and default value</returns>
		public override string ToString() {
			// Formats as, for example, "3 - Not Null, Integer, 0"; the default value part is left
			// out when it is blank.
			return Column.ToString() + " - " + (NullsAllowed ? String.Empty : "Not ") + "Null, " + TypeExpected.ToString() + (String.IsNullOrWhiteSpace(DefaultValueIfNull) ? "" : ", " + DefaultValueIfNull);
		}

		/// <summary>
		///		Checks if the given value can be converted to the given ValidationType
		/// </summary>
		/// <param name="typeExpected">ValidationType to check is convertible to</param>
		/// <param name="value">string value to check</param>
		/// <returns>Whether or not the given value can be converted to the specificed ValidationType</returns>
		public static bool IsConvertible(ValidationType typeExpected, string value) {
			switch (typeExpected)
			{
				case ValidationType.String:
					// Any text counts as a string, the empty string included.
					return true;
				case ValidationType.Boolean:
					// Parsing uses the current culture, so decimal and date forms depend on the
					// machine's settings.
					bool b; return bool.TryParse(value, out b);
				case ValidationType.Float:
					float f; return float.TryParse(value, out f);
				case ValidationType.Integer:
					int i; return int.TryParse(value, out i);
				case ValidationType.DateTime:
					DateTime d; return DateTime.TryParse(value, out d);
				// Unknown ValidationType values never pass.
				default:
					return false;
			}
		}

		/// <summary>
		///		Checks if the given value (generally something received from the csv column) passes the nulls check against the nullsAllowed variable
		/// </summary>
		/// <param name="nullsAllowed">check to whether or not nulls are allowed (ie: false for NULL NOT ALLOWED)</param>
		/// <param name="value">the value to represent as null -> will throw an error if nulls are not allowed and have been passed in as the value</param>
		/// <returns>returns true if the value passes the null checks, false if it does not</returns>
		public static bool PassesNullChecks(bool? nullsAllowed, string value) {
			// Only an empty string counts as null here; a null reference or whitespace passes, and
			// a nullsAllowed value of null passes too.
			if (nullsAllowed == false && value == string.Empty)
				return false;
			return true;
		}

		/// <summary>
		///		Checks to see if a default value needs to be entered in the value of the CSV column
		/// </summary>
		/// <param name="defaultValue">the default value set in the column validator, any value here will be returned if the internal value passed in is null</param>
		/// <param name="value">the value that is set in the WCF CSV Header -> used to denote whether or not a default value needs to be entered</param>
		/// <returns>true if a default value needs to be entered into the column, false if no default value needs to be entered into the column</returns>
		public static bool RequiresValueForNull(string defaultValue, string value) {
			// A null default compares unequal to empty, so an empty value with a null default
			// still reports that a default is required.
			if (value == string.Empty && defaultValue != string.Empty)
				return true;
			return false;
		}
    }


}
