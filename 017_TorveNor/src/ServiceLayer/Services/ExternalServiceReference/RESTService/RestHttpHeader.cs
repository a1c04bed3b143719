/*
 * Describes one HTTP header for a REST call, taking its value either from a constant or from a
 * flow step variable, as UseConstantValue selects. ToString shows the configured header, and
 * GetValidationIssues checks the fields that the chosen mode needs.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
	[DataContract]
	[Writable]
	public class RestHttpHeader : IValidationSource
	{
		const string CATEGORY = "HTTP Header";

		[DataMember]
		[WritableValue]
		[PropertyClassification(0, "Header Key", CATEGORY)]
		public string Key { get; set; }
		
		[DataMember]
		[WritableValue]
		[PropertyClassification(10, "Use Constant Value", CATEGORY)]
		public bool UseConstantValue { get; set; }
		
		[DataMember]
		[WritableValue]
		[PropertyClassification(20, "Flow Step Variable Name", CATEGORY)]
		[BooleanPropertyHidden("UseConstantValue", true)]
		public string VariableName { get; set; }
		
		[DataMember]
		[WritableValue]
		[PropertyClassification(20, "Value", CATEGORY)]
		[BooleanPropertyHidden("UseConstantValue", false)]
		public string ConstantValue { get; set; }

        /// <summary>
        /// Shows "(Header not configured)" when the key is empty, or when variable mode has no
        /// variable name. Otherwise it shows "Key: value" for constants and "Key [variable]" for
        /// variables.
        /// </summary>
        public override string ToString()
        {
            if(String.IsNullOrEmpty(Key) || (!UseConstantValue && String.IsNullOrEmpty(VariableName)))
            {
                return "(Header not configured)";
            }

            return UseConstantValue ? $"{Key}: {ConstantValue}" : $"{Key} [{VariableName}]";
        }

        /// <summary>
        /// A missing key is fatal. In constant mode an empty value is only a warning; in variable
        /// mode a missing variable name is fatal.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> problems = new List<ValidationIssue>();

            if(String.IsNullOrEmpty(this.Key))
            {
                problems.Add(new ValidationIssue(this, $"Key is required", "", BreakLevel.Fatal, "Key"));
            }

            if(UseConstantValue)
            {
                if(String.IsNullOrEmpty(this.ConstantValue))
                {
                    problems.Add(new ValidationIssue(this, $"No constant value supplied", "", BreakLevel.Warning, "ConstantValue"));
                }
            }
            else if(String.IsNullOrEmpty(VariableName))
            {
                problems.Add(new ValidationIssue(this, $"Variable Name is required", "", BreakLevel.Fatal, "VariableName"));
            }

            return problems.ToArray();
        }
	}
}
