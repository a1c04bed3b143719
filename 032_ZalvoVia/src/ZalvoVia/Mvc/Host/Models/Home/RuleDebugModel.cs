/*
 * Ids for a rule debug view, with its own DOM element id generated once at construction and
 * settable only inside the class.
 */
namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class RuleDebugModel
    {
        public RuleDebugModel()
        {
            Id = Helpers.Helpers.GenerateDomElementId();
        }

        public string Id { get; private set; }
        public string RuleId { get; set; }
        public string RuleSessionId { get; set; }
        public string InputsContextId { get; set; }
        public string UnitTestId { get; set; }
    }
}
