/*
 * String editor attribute for Guid values. It converts input to a Guid when the input parses, and
 * adds a fatal validation issue when it does not.
 */
using System;
using TorveNor.Design.Flow;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
namespace TorveNor.Design.Properties.Attributes
{
	public class GUIDEditorAttribute : StringEditorAttribute
	{
		#region Methods

		/// <see cref="IValueConverter.Convert"/>
		public override object Convert(Type targetType, object value)
		{
			if (value != null)
			{
				Guid output;

				if (Guid.TryParse((value != null) ? value.ToString() : null, out output))
				{
					return output;
				}

                // A non-null value that fails to parse passes through unchanged: "abc" comes back
                // as the string "abc", and GetValidationIssues flags it.
                return value;
			}

			// Null converts to Guid.Empty, yet validating null still reports an issue because
			// TryParse fails on null.
			return Guid.Empty;
		}

        public override ValidationIssue[] GetValidationIssues(object value, DataDescription data)
        {
            List<ValidationIssue> myIssues = new List<ValidationIssue>();
            myIssues.AddRange(base.GetValidationIssues(value, data) ?? new ValidationIssue[] { });

            Guid output;
            if (!Guid.TryParse((value != null) ? value.ToString() : null, out output))
            {
                myIssues.Add(new ValidationIssue(this, "Not a valid Guid.", "", BreakLevel.Fatal, data.Name));
            }

            return myIssues.ToArray();
        }
		#endregion

		#region Constructors

        public GUIDEditorAttribute() : base(false) { }

		#endregion
	}
}
