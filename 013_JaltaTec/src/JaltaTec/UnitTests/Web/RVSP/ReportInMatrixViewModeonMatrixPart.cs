/*
 * Smoke tests for matrix parts on portal pages. They check rendered table sizes against stretch,
 * minimum and specified sizing; collapse and expand of rows and columns; that a collapsed column
 * keeps room for its title; and that clicking a matrix cell opens a drill-in dialog in grid view.
 * Each test opens a page by folder id and page name, waits for the portal spinners, and locates
 * its part by data-component-id. It then asserts on sizes, styles or visibility. Most pixel checks
 * allow 5 pixels either way; the stretch test instead compares inline style strings exactly.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.RVSP
{
    [FrameworkUnitTestCategory("Smoke Test")]
    [TestFixture]
    class ReportInMatrixViewModeonMatrixPart : BaseUnitTest
    {
        /// <summary>
        /// Display Stretch.
        /// </summary>
        [Test]
        public void ReportDisplayStreched()
        {
            // Uses RunTest rather than LoginUserAndRunTest, so no admin credentials are passed for
            // this page.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage home = new HomePage(driver, "882d54e6-6f12-11e4-9010-bbe00278d969", "Page Matrix Report On Matrix");
                home.WaitForPortalSpinner();
                // GetWaitableDriver supplies a 60-second wait for the data table of the stretched
                // part.
                IWebElement reportContainerTable = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(driver, 60), "[data-component-id='5f30b1f7-7a3d-4a93-866f-2d67ee42ce95'] div[id^='rightDiv'] table.Matrix_Cell_Data");
                FrameworkUnitTestAssertion.AssertNotNull(reportContainerTable, "Fail : 'Matrix Part' containing report data not found on page");
                // Reads the element's inline style through JavaScript, not its rendered size. Only
                // a literal "100%" in the style attribute passes; a size set by stylesheet rules
                // leaves style.height empty and fails.
                string reportheight = Convert.ToString(driver.ExecuteScript("return arguments[0].style.height", reportContainerTable));
                FrameworkUnitTestAssertion.Assert(reportheight.Equals("100%"), string.Format("Fail : Report table height does not match, Expected '{0}' but actual getting {1}", "100", reportheight));
                string reportSizeWidth = Convert.ToString(driver.ExecuteScript("return arguments[0].style.width", reportContainerTable));
                FrameworkUnitTestAssertion.Assert(reportSizeWidth.Equals("100%"), string.Format("Fail : Report table width does not match, Expected '{0}' but actual getting {1}", "100", reportSizeWidth));
            }, null, false);
        }

        /// <summary>
        /// Display Specified Minimum
        /// </summary>
        [Test]
        public void ReportDisplaySpecifiedMinium()
        {
            WebTestRunner.LoginUserAndRunTest(delegate (RemoteWebDriver driver)
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                GoToPage(driver, waitableDriver, "Page Matrix Report On Matrix");
                // Measures the first data cell of the minimum-size part rather than the whole
                // table.
                IWebElement reportContainerTable = waitableDriver.GetElementByCssSelector("[data-component-id='2b2b719d-ed32-4bf6-bdd0-94d3e1c35175'] div[id^='rightDiv'] table.Matrix_Cell_Data td");
                // Height is only a lower bound, so 30 or more passes. Width must be within 5
                // pixels of 300, so 295 to 305 passes.
                FrameworkUnitTestAssertion.Assert(reportContainerTable.Size.Height >= 30, string.Format("Fail : Report table height does not match, Expected 'Equal or greater then 30' but actual getting {0}", reportContainerTable.Size.Height));
                FrameworkUnitTestAssertion.Assert(Math.Abs(reportContainerTable.Size.Width - 300) <= 5, string.Format("Fail : Report table width does not match, Expected '300' but actual getting {0}", reportContainerTable.Size.Width));

            }, null, true, null, "admin@testorg.example", "admin");
        }

        /// <summary>
        /// Display Specified Values
        /// </summary>
        [Test]
        public void ReportDisplaySpecifiedValue()
        {
            WebTestRunner.LoginUserAndRunTest(delegate (RemoteWebDriver driver)
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                GoToPage(driver, waitableDriver, "Page Matrix Report On Matrix");
                // Expects a cell of about 35 by 170 pixels. With the helper's 5-pixel margin,
                // heights 30 to 40 and widths 165 to 175 pass.
                AssertHeightandWidth(driver, waitableDriver, 35, 170, "[data-component-id='74a9db00-b1f9-40d9-99bc-4b4579e4a52f'] div[id^='rightDiv'] table.Matrix_Cell_Data td");


            }, null, true, null, "admin@testorg.example", "admin");
        }

        /// <summary>
        /// Report Data Expand and Collapse
        /// </summary>
        [Test]
        public void ReportDataExpandandCollapse()
        {
            WebTestRunner.LoginUserAndRunTest(delegate (RemoteWebDriver driver)
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                GoToPage(driver, waitableDriver, "Page Matrix Report On Matrix");

                // The lookups that follow are scoped to this part, so collapse controls in other
                // matrix parts on the same page are not picked up.
                IWebElement matrixPart = waitableDriver.GetElementByCssSelector("[data-component-id='e1c5f059-599c-4839-ae64-a373c1f94ef5']");
                FrameworkUnitTestAssertion.AssertNotNull(matrixPart, "Fail : 'Matrix Part' containing report data not found on page");
                // The first header image in the left (row) area toggles row collapse. The same
                // image is clicked twice below, first to collapse and then to expand.
                IWebElement collapseButton = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='leftDiv'] td.MatrixHeaderInfoView:first img");
                FrameworkUnitTestAssertion.AssertNotNull(collapseButton, "Fail : 'Collapase' button to collapse row not found on page");

                collapseButton.Click();
                // Displayed is read right after the click, with no wait, so the collapse must
                // already have taken effect when this line runs.
                IWebElement cellToNotDisplay = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='leftDiv_'] td.MatrixViewRowsCellStyle table");
                FrameworkUnitTestAssertion.Assert(!cellToNotDisplay.Displayed, "Fail: After clicking collapse button row expected to be collapse but its still visible");

                collapseButton.Click();
                // Looked up again after the second click instead of reusing the earlier reference.
                cellToNotDisplay = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='leftDiv_'] td.MatrixViewRowsCellStyle table");
                FrameworkUnitTestAssertion.Assert(cellToNotDisplay.Displayed, "After clicking expand button row expected to be visible but its still collapse");

                // The same collapse-and-expand pair is repeated for columns, using the first
                // column header image in the right area.
                collapseButton = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle:first img");
                FrameworkUnitTestAssertion.AssertNotNull(collapseButton, "Fail : 'Collapase' button to collapse column not found on page");
                collapseButton.Click();

                cellToNotDisplay = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle table");

                FrameworkUnitTestAssertion.Assert(!cellToNotDisplay.Displayed, "Fail: After clicking collapse button column expected to be collapse but its still visible");

                collapseButton.Click();
                cellToNotDisplay = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle table");
                FrameworkUnitTestAssertion.Assert(cellToNotDisplay.Displayed, "After clicking expand button column expected to be visible but its still collapse");

            }, null, true, null, "admin@testorg.example", "admin");
        }

        /// <summary>
        /// Checks that the column title stays visible when the column is collapsed and expanded.
        /// </summary>
        [Test]
        public void CheckIfTitleisVisible()
        {
            WebTestRunner.LoginUserAndRunTest(delegate (RemoteWebDriver driver)
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // This page sits under a different folder id from the other tests, so it is opened
                // directly instead of through GoToPage.
                HomePage home = new HomePage(driver, "653b471b-838c-11e5-b2dd-902b34b80ee3", "Specified Value Expand and Collapse Page");
                home.WaitForPortalSpinner();
                // Both spinner waits run before the part is looked up.
                home.WaitUntilSpinnerGone();
                string matrixPartSelector = "b58c3f12-8f12-4b0a-a9de-56ae0ef8d77f";
                // The :visible filter means the part is matched only once it is shown.
                IWebElement matrixPart = waitableDriver.GetElementByCssSelector(string.Format("[data-component-id='" + matrixPartSelector + "']:visible"));
                FrameworkUnitTestAssertion.AssertNotNull(matrixPart, "Fail : unable to find Matrix silver part on page");
                IWebElement collapseButton = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle:first img");
                FrameworkUnitTestAssertion.AssertNotNull(collapseButton, "Fail : 'Collapase' button to collapse column not found on page");
                collapseButton.Click();
                IWebElement titleOFColumn = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle");
                IWebElement titleOFColumnLabel = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle label");

                // The title counts as visible when the column cell is still wider than its label.
                // For example, a 120-pixel cell with an 80-pixel label passes, while a cell shrunk
                // to the label width or less fails.
                FrameworkUnitTestAssertion.Assert(titleOFColumn.Size.Width > titleOFColumnLabel.Size.Width, "Fail: After clicking collapse button Title expected to be visible");

                // The same button reference is clicked again to expand, then both elements are
                // looked up anew before the second width check.
                collapseButton.Click();
                titleOFColumn = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle");
                titleOFColumnLabel = waitableDriver.GetElementByCssSelector(matrixPart, "div[id^='rightDiv_'] td.MatrixViewcolumnCellStyle label");

                FrameworkUnitTestAssertion.Assert(titleOFColumn.Size.Width > titleOFColumnLabel.Size.Width, "Fail: After clicking Expand button Title expected to be visible");

            }, null, true, null, "admin@testorg.example", "admin");
        }


        /// <summary>
        /// Drill in scenario form matrix cell clicked event.
        /// </summary>
        [Test]
        public void DrillinFromMatrixReportViewer()
        {
            WebTestRunner.LoginUserAndRunTest(delegate (RemoteWebDriver driver)
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage home = new HomePage(driver, "882d54e6-6f12-11e4-9010-bbe00278d969", "MatrixDrillinReportPage");
                home.WaitForPortalSpinner();
                home.WaitUntilSpinnerGone();
                // The container and table checks fail early with a specific message if the report
                // has not rendered before the cell is clicked.
                IWebElement reportContainer = waitableDriver.GetElementByCssSelector("div.MatrixReportContainer");
                FrameworkUnitTestAssertion.AssertNotNull(reportContainer, "Fail : Matrix report container not found.");
                IWebElement reportTable = waitableDriver.GetElementByCssSelector("div[id^='Data_Cell_Table_Container_']");
                FrameworkUnitTestAssertion.AssertNotNull(reportTable, "Fail : Matrix table not loade on matrix report.");
                // The cell at row 0, column 0 is the drill-in source, and the lookup is limited to
                // the data table container.
                IWebElement firstCell = waitableDriver.GetElementByCssSelector(reportTable, "table td[rowindex='0'][colindex='0']");
                FrameworkUnitTestAssertion.AssertNotNull(firstCell, "Fail : First cell not found on matrix table.");
                firstCell.Click();
                // A dialog element with class ui-dialog must appear after the click for the
                // drill-in to count as opened.
                IWebElement showDetailsDialog = waitableDriver.GetElementByCssSelector("div.ui-dialog");
                FrameworkUnitTestAssertion.AssertNotNull(showDetailsDialog, "Fail : Report dialog not get opened.");
                IWebElement gridView = waitableDriver.GetElementByCssSelector("div[id^='report_Dialog_'] .gridView");
                FrameworkUnitTestAssertion.AssertNotNull(gridView, string.Format("Fail : Dialog not get opened after clicked on first cell of matrix."));
                var gridViewCssVal = gridView.GetCssValue("display");
                // The grid view's computed display must be "block"; an empty value or any other
                // display, such as none, fails.
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(gridViewCssVal) && gridViewCssVal.Equals("block"), string.Format("Fail : Display value of grid view mode does not matched. Expected is 'block' and actual is '{0}'.", gridViewCssVal));

            }, null, true, null, "admin@testorg.example", "admin");
        }


        #region private methods
        private static void GoToPage(RemoteWebDriver driver, WebDriverWait waitableDriver, string pageName)
        {
            // Shared by the tests whose pages are in this fixed folder. It waits for both spinners
            // before returning, so part lookups start on a loaded page.
            HomePage home = new HomePage(driver, "882d54e6-6f12-11e4-9010-bbe00278d969", pageName);
            home.WaitForPortalSpinner();
            home.WaitUntilSpinnerGone();
        }
        private static void AssertHeightandWidth(RemoteWebDriver driver, WebDriverWait waitableDriver, int expectedHeight, int expectedWidth, string cssSelector)
        {
            IWebElement reportContainerTable = waitableDriver.GetElementByCssSelector(cssSelector);
            // Both dimensions allow 5 pixels either way, inclusive: with expectedHeight 35,
            // heights of 30 and 40 pass and 41 fails.
            FrameworkUnitTestAssertion.Assert(Math.Abs(reportContainerTable.Size.Height - expectedHeight) <= 5, string.Format("Fail : Report table height does not match, Expected '{0}' but actual getting {1}", expectedHeight, reportContainerTable.Size.Height));
            FrameworkUnitTestAssertion.Assert(Math.Abs(reportContainerTable.Size.Width - expectedWidth) <= 5, string.Format("Fail : Report table width does not match, Expected '{0}' but actual getting {1}", expectedWidth, reportContainerTable.Size.Width));

        }
        #endregion
    }
}
