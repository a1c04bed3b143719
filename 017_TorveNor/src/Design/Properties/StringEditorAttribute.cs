/*
 * String editor that registers "default:string" and sends optional length limits, auto-submit,
 * read-only and script-injection settings as editor data. It reports a Fatal validation issue when
 * a non-nullable value is null or empty. Every public constructor funnels into the private one
 * that takes nullable limits.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
	public class StringEditorAttribute : PropertyEditorDataProviderAttribute
	{
		private int? min, max;
		private bool? autoSubmitValue;
		private bool isReadOnly;
        
	    static StringEditorAttribute()
		{
			IntersectionContextProvider.AddAllowedEditor("default:string");
		}

		public override ValidationIssue[] GetValidationIssues(object value, Design.Flow.Mapping.DataDescription data)
		{
			// A null result from the base check counts as no issues.
			List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues(value, data) ?? new ValidationIssue[0]);

            if (!data.CanBeNull)
			{
				// An empty string and a value whose ToString is empty both count as missing. In
				// that case a single Fatal issue keyed by data.Name is returned.
				if (value == null || string.IsNullOrEmpty(value.ToString()))
				{
					GetPropertyContext();
					return new ValidationIssue[]
					{
						new ValidationIssue(
                            this, 
                            $"Property {data.DisplayName} can't be null.", 
                            string.Empty, 
                            BreakLevel.Fatal, 
                            data.Name)
					};
				}
			}
			return issues.ToArray();
		}

        public StringEditorAttribute(bool isReadOnly = false)
			: this(null, null, isReadOnly)
		{
		}
		public StringEditorAttribute(int maxLength, bool isReadOnly = false)
			: this(null, maxLength, isReadOnly)
		{
		}
		public StringEditorAttribute(int minLength, int maxLength, bool isReadOnly = false)
			: this((int?)minLength, (int?)maxLength, isReadOnly)
		{
		}
		/// <summary>
		/// A null min or max means that limit is not sent; for example, StringEditorAttribute(50)
		/// gives max 50 and no min.
		/// </summary>
		private StringEditorAttribute(int? min, int? max, bool isReadOnly = false)
			: base("default:string")
		{
			this.min = min;
			this.max = max;
			this.isReadOnly = isReadOnly;
		}


		public bool AutoSubmitValue
		{
			get { return this.autoSubmitValue.GetValueOrDefault(); }
			set { this.autoSubmitValue = value; }
		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();

			if (this.min != null)
				data["min"] = this.min.Value;
			if (this.max != null)
				data["max"] = this.max.Value;
			if (this.autoSubmitValue != null)
				data["autoSubmit"] = this.autoSubmitValue.Value;

			// Defaults to false and turns true only when the member, or an inherited declaration
			// of it, carries IgnoreScriptInjectionAttribute.
			data["ignoreScripts"] = false;

			data["isReadOnly"] = this.isReadOnly;

			if (member.RawMember != null)
			{
				object[] attributes = member.RawMember.GetCustomAttributes(typeof(TorveNor.Design.Properties.Attributes.CoreImpl.IgnoreScriptInjectionAttribute), true);
				if (attributes != null && attributes.Length > 0)
					data["ignoreScripts"] = true;
			}

			return data;
		}

		public StringEditorAttribute()
			: this(null, null)
		{
		}
	}
}
