/*
 * Holds the one required name entered when creating a new item, listed under "Create New".
 */
using System;
using TorveNor.Design.Properties;


namespace TorveNor.Design.Flow.RuleAction
{
    public class CreateRuleActionFlowContext
    {
        [RequiredProperty("Name is required")]
        [PropertyClassification(0, "Name", "Create New")]
        public String Name { get; set; }
    }
}
