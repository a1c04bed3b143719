/*
 * Configures the shared grid page-model base for the report grid viewer by giving it the header
 * and row-container CSS selectors, the row class name and a flag that marks this grid as common.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class GridViewControl : CommonGridViewControl
    {
        public GridViewControl(BasePage basePage, IWebElement gridViewElement) : base(basePage, gridViewElement) { }

        protected override string HeaderContainerSelector
        {
            get { return ".dp-report-grid-viewer__header"; }
        }

        protected override string BodyContainerSelector
        {
            get { return ".dp-report-grid-viewer__rows"; }
        }

        protected override string RowClass
        {
            // This is a bare class name with no leading dot, unlike the two selectors above.
            get { return @"dp-report-grid-viewer__row-holder"; }
        }

        protected override bool IsCommonGrid
        {
            get { return true; }
        }
    }
}
