/*
 * Names the kinds of rule set; TemplateInstances displays as Template w/ Instances.
 */
namespace JaltaTec.UnitTests.Web.Designers.RuleSet
{
    public enum RuleSetType
    {
        [System.ComponentModel.Description("Template w/ Instances")]
        TemplateInstances,
        Instance,
        Conditional
    }
}
