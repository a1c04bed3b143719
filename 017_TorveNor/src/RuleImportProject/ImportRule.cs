/*
 * Exposes two flow steps that turn converted rule data or converted rule table data into an
 * element registration, each returning the id of the registration that
 * RuleCreator.CreateElementRegistration creates.
 */
namespace RuleImportProject
{
    using TorveNor;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.StepImplementations;

    using TorveNor.ProjectConversion;
    using TorveNor.ProjectConversion.RuleImport;

    [AutoRegisterMethodsOnClass(true, "Integration/Project Conversion")]
    public class ImportRule
    {
        [ShapeImageAndColorProvider(null, "flow step images|Create_Rule_From_Definition.svg")]
        public string CreateRuleFromDefinition(ConvertedRule ruleData)
        {
            // Only the registration's id goes back to the caller; the registration object itself
            // is not kept by this class.
            return RuleCreator.CreateElementRegistration(ruleData).ComponentRegistrationId;
        }

        [ShapeImageAndColorProvider(null, "flow step images|create_rule_table_from_definition.svg")]
        public string CreateRuleTableFromDefinition(ConvertedRuleTable ruleTable)
        {
            return RuleCreator.CreateElementRegistration(ruleTable).ComponentRegistrationId;
        }
    }
}
