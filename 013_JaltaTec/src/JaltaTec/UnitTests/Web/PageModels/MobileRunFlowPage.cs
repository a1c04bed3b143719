using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels
{
    /// <summary>
    /// A flow run in the mobile portal ("M"), as RunFlowPage runs it in the portal.
    /// </summary>
    public class MobileRunFlowPage : RunFlowPage
    {
        public MobileRunFlowPage(RemoteWebDriver driver) : base(driver) { }

        public MobileRunFlowPage(RemoteWebDriver driver, string flowId) : base(driver, flowId) { }

        public MobileRunFlowPage(RemoteWebDriver driver, string flowId, string sessionId) : base(driver, flowId, sessionId) { }

        public MobileRunFlowPage(RemoteWebDriver driver, string flowId, bool isGuest) : base(driver, flowId, isGuest) { }

        public override string Portal => "M";
    }
}
