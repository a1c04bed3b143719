using OpenQA.Selenium.Remote;

namespace Decisions.UnitTests.Web.Designers.Rule.Pages
{
    /// <summary>
    /// The rule table designer, opened by the rule table's id and name or, in an opened designer, by its
    /// name.
    /// </summary>
    public class RuleTableDesignerPage : BaseTruthTableDesigner
    {
        public RuleTableDesignerPage(RemoteWebDriver webDriver, string ruleName, int order = 0) : base(webDriver, ruleName, order)
        {
        }

        public RuleTableDesignerPage(RemoteWebDriver webDriver, string id, string name, string userId = "admin@testsite.example", string password = "admin") : base(webDriver, id, name, userId, password)
        {
        }
    }
}
