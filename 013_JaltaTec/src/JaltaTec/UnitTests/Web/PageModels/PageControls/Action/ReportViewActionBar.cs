using JaltaTec.UnitTests.Web.Extenders;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    /// <summary>
    /// Page control for the action bar of a report viewer on a page; the bar is enabled unless the
    /// disabled-overlay class is present.
    /// </summary>
    public class ReportViewActionBar : BasePageControl
    {
        private readonly BasePage basePage;
        public ReportViewActionBar(BasePage basePage, String componentId) : base(basePage, componentId)
        {
            this.basePage = basePage;
        }
        public override bool IsEnable => !this.SilverPartLayoutElement.HasClass("disabled-overlay");

        /// <summary>
        /// A new wrapper is created on each access.
        /// </summary>
        public BaseActionBar ActionBar => new BaseActionBar(basePage, SilverPartLayoutElement);
    }
}
