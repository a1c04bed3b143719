/*
 * Action control for running a flow. It adds nothing to BasePageActionControl, so its selectors
 * and Text come from the base class.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class RunFlow : BasePageActionControl
    {

        public RunFlow(BasePage page,string componentId)
            : base(page, componentId)
        {
        }
    }
}
