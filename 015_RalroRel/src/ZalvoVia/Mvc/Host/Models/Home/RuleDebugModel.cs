/*
 * Each instance gets a DOM element id at construction that callers cannot reset; the rule,
 * session, inputs-context and unit-test ids are set freely.
 */
using System;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class RuleDebugModel
    {
        public RuleDebugModel()
        {
            Id = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
        }

        public String Id { get; private set; }

        public string RuleId { get; set; }
        public string RuleSessionId { get; set; }
        public string InputsContextId { get; set; }
        public string UnitTestId { get; set; }
    }
}
