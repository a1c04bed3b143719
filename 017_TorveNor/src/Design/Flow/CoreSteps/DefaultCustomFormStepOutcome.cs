/*
 * Designer-editable outcome with a name and a parameter list, kept usable as language identifiers.
 * Names are cleaned with StripInvalidCharactersFromLanguageName when they are set and again in
 * BeforeWrite. The fallbacks are Result for the outcome and ResultValue for parameters.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
	[ValidationRules]
	[Writable]
	public class DefaultCustomFormStepOutcome : Design.ConfigurationStorage.IBeforeWrite
	{
		[WritableValue]
		private string name;

		[WritableValue]
		private FlowInputDataDescription[] parameterData = new FlowInputDataDescription[0];

		public DefaultCustomFormStepOutcome() 
		{
		}

		[PropertyClassification("Outcome Name")]
		[EmptyStringRule]
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
                // A null name is ignored and the previous value is kept; any other value is stored
                // cleaned.
                if (value != null)
                {
                    this.name = StringUtils.StripInvalidCharactersFromLanguageName(value, null, "Result");
                }
            }
		}

		[PropertyClassification("Parameters")]
		[LinkArrayEditor(ArraySortOrder.None)]
		public FlowInputDataDescription[] Parameters
		{
			get
			{
				// A null backing array is repaired to an empty one on read, so this getter never
				// returns null.
				if (this.parameterData == null)
				{
					this.parameterData=new FlowInputDataDescription[0];
				}

				return this.parameterData;
			}
			set
			{
				if (value != null)
				{
					// Each parameter name is cleaned in place on the passed objects, and a null
					// name is first treated as empty.
					Array.ForEach<FlowInputDataDescription>(value, d => d.Name = StringUtils.StripInvalidCharactersFromLanguageName(d.Name ?? "", null, "ResultValue"));
				}
				this.parameterData = value;
			}
		}

		public override string ToString()
		{
			if(!string.IsNullOrEmpty(this.Name))
			{
				return this.Name;
			}
			return base.ToString();
		}

		public void BeforeWrite()
		{
			// The cleaning runs again just before writing, which catches names changed directly on
			// the parameter objects after the setter ran. Here a null parameter name becomes
			// Unknown before it is cleaned.
			this.name = StringUtils.StripInvalidCharactersFromLanguageName(this.name, null, "Result");
			if (this.Parameters != null)
			{
				Array.ForEach(this.Parameters, d => d.Name = StringUtils.StripInvalidCharactersFromLanguageName(d.Name ?? "Unknown", null, "ResultValue"));
			}
		}
	}
}
