/*
 * Describes one reflected method for help: its parameters as inputs, one outcome, and which step
 * kinds its class registers as.
 */
namespace TorveNor.Design.Properties.Help
{
    public class MethodStepInfo
    {
        public PropertyDefinition[] PropertiesInfo { get; set; }
        public Outcome Outcome { get; set; }
        public bool IsRuleStep { get; set; }
        public bool IsFlowStep { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }
    }
}
