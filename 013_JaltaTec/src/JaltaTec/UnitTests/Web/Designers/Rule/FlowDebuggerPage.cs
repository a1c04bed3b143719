/*
 * Debugger page object that switches the debugger to its FLOW tab when constructed.
 */
namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    using Decisions.UnitTests.Web.Designers;
    using OpenQA.Selenium.Remote;

    public class FlowDebuggerPage : BaseDebuggerPage
    {
        public FlowDebuggerPage(RemoteWebDriver webDriver) : base(webDriver)
        {
            OpenDebuggerTab("FLOW");
        }
    }
}
