/*
 * Rule debugger page model that switches to the RULE tab as soon as it is constructed.
 */
using OpenQA.Selenium.Remote;
using Decisions.UnitTests.Web.Designers;


namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    public class RuleDebuggerPage : BaseDebuggerPage
    {
        public RuleDebuggerPage(RemoteWebDriver webDriver) : base(webDriver)
        {
            OpenDebuggerTab("RULE");
        }
    }
}
