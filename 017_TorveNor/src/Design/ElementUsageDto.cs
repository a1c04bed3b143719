using TorveNor.Design.ElementUsage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design
{
    /// <summary>
    /// Simple dto for representing usage of another asset
    /// </summary>
    [DataContract]
    public class ElementUsageDto
    {
        /// <summary>
        /// Custom entity id
        /// </summary>
        [DataMember]
        public string ToEntityId { get; set; }

        /// <summary>
        /// Usage role - can drive the icon used in the UI
        /// </summary>
        [DataMember]
        public string Role { get; set; }

        /// <summary>
        /// If input data on the element being used (in usesId) includes complex data that doesn't exist in the element that is using it (in usedById)
        /// then this will show it for a best attempt at reconciliation.
        /// </summary>
        [DataMember]
        public DataDescriptionWithIssue[] ToInputData { get; set; }

        /// <summary>
        /// If output data on the element being used (in usesId) includes complex data that doesn't exist in the element that is using it (in usedById)
        /// then this will show it for a best attempt at reconciliation.
        /// </summary>
        [DataMember]
        public OutcomeScenarioWithIssue[] ToOutcomeScenarios { get; set; }

        public ElementUsageDto() { }

        /// <summary>
        /// Returns null when no usage row links usedById to usesId; with several rows only the
        /// first is used.
        /// </summary>
        internal static ElementUsageDto Create(string usedById, string usesId)
        {
            var usages = ElementUsageStorage.GetElementUsages(usedById, usesId);

            var usage = usages.FirstOrDefault();

            if (usage == null)
            {
                return null;
            }

            // A role such as "FormVisibilityRule" becomes its split camel-case text; Unknown
            // becomes an empty string.
            string convertedRole = usage.UsageRole != ElementUsageRole.Unknown ? StringUtils.SplitCamelCaseString(usage.UsageRole.ToString(), false) : string.Empty;

            DataDescriptionWithIssue[] validatedInput = null;
            OutcomeScenarioWithIssue[] validatedOutcomes = null;

            var toElement = ElementRegistrationUtils.Fetch(usesId, false, false);
            // Inputs and outcomes are only checked against a target that exists and is not a
            // report; otherwise both stay null.
            if (toElement != null && !toElement.IsReport)
            {
                validatedInput = DependencyValidation.ValidateInputs(toElement.InputData, usage.ToInputData);
                validatedOutcomes = DependencyValidation.ValidateOutcomes(toElement.OutcomeData, usage.ToOutcomeScenarios);
            }

            return new ElementUsageDto()
            {
                ToEntityId = usesId,
                Role = convertedRole,
                ToInputData = validatedInput,
                ToOutcomeScenarios = validatedOutcomes
            };
        }
    }
}
