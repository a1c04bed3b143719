/*
 * Gives access to the video inside this control through a CommonVideoControl that is built on
 * first use.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverVideo : BaseDataControl
    {
        private CommonVideoControl videoControl = null;
        public SilverVideo(BasePage page, string componentId) : base(page, componentId)
        {
           
        }
        public CommonVideoControl Video
        {
            get
            {
                // Created once from the layout element and the component id, then reused on every
                // later access.
                if (videoControl == null)
                    videoControl = new CommonVideoControl(this, ControlLayoutElement, componentId);
                return videoControl;
            }
        }
    }
}
