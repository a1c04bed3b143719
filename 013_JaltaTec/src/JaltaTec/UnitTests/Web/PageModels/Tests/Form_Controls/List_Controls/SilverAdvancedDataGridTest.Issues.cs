/*
 * Runs browser-driven regression tests on the advanced data grid through page-model wrappers. Each
 * test opens the dashboard, goes to the "Test Inputs" navigation item, and launches the "ADG - ADG
 * Configurations" flow under "Tests.UI". It then builds a RunFlowPage and wraps grid or button
 * elements by their component names. Every wrapper is constructed from the RunFlowPage's Driver,
 * and each test creates its wrappers only after the navigation steps. The Angular and React
 * variants differ in wrapper type and constructor arguments, not in how they navigate.
 */
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using SeleniumExtras.WaitHelpers;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls {
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Walks a submit, export, previous, export sequence across the producer and consumer
        /// grids. There is no assertion, so the test passes as long as every step completes without
        /// throwing.
        /// </summary>
        [Test]
        [Author("Jordan Example")]
        [Category("Form Controls", "Form List Controls", "Advanced Data Grid")]
        [Description("Test case for resolved issue 27099: Advanced Data Grid. Some checkboxes are not disabled(checked) when clicking SelectAll")]
        [TestCase(TestName = "Issue 27099: Advanced Data Grid. Some checkboxes are not disabled(checked) when clicking SelectAll")]
        public void TestIssue27099() {
            MainDashboardPage mainDashboardPage = new MainDashboardPage();
            mainDashboardPage.mainNavigation.ClickSubNavigationItem("Test Inputs", true);
            mainDashboardPage.mainRightSideFunctionalityContainer.ClickDynamicFlowTestInput("Tests.UI", "ADG - ADG Configurations");
            // This page is built from the namespace string of SilverAdvancedDataGridTextBoxColumn,
            // whereas the React tests and the last Angular test use the parameterless constructor.
            RunFlowPage runFlowPage = new RunFlowPage(typeof(SilverAdvancedDataGridTextBoxColumn).Namespace);
            SilverButton submitButton = new SilverButton(runFlowPage.Driver, "SubmitButton");
            submitButton.Click();
            // The producer grids are wrapped only after the submit click, and the consumer grids
            // only after the previous-button click, so each lookup follows the step that precedes
            // it in the flow.
            SilverAdvancedDataGrid producerDataGridOne = new SilverAdvancedDataGrid(runFlowPage.Driver, "producerDataGrid1");
            SilverAdvancedDataGrid producerDataGridTwo = new SilverAdvancedDataGrid(runFlowPage.Driver, "producerDataGrid2");
            // Export is invoked on the second grid of each pair; the same call on
            // consumerDataGridTwo ends the test.
            producerDataGridTwo.CllickButtomBarMenuItem("Export");
            SilverPreviousButton silverPrevious = new SilverPreviousButton(runFlowPage.Driver);
            silverPrevious.Click();
            SilverAdvancedDataGrid consumerDataGridOne = new SilverAdvancedDataGrid(runFlowPage.Driver, "consumerDataGrid1");
            SilverAdvancedDataGrid consumerDataGridTwo = new SilverAdvancedDataGrid(runFlowPage.Driver, "consumerDataGrid2");
            consumerDataGridTwo.CllickButtomBarMenuItem("Export");
        }

        /// <summary>
        /// The Angular export check runs only when isNet5 returns true. Otherwise Assert.Pass ends
        /// the test at once as passed, without opening the browser flow.
        /// </summary>
        [Test]
        [Author("Casey Example")]
        [Category("Form Controls", "Form List Controls", "Advanced Data Grid")]
        [Property("Framework", "Angular")]
        [Description("Regression Test for 31509: Error in dataSource from the list of Maps")]
        [TestCase(TestName = "Issue 31509: Validate Exported excel file for Angular ADG")]
        public void TestIssue31509_Angular()
        {
            if (isNet5())
            {
                MainDashboardPage mainDashboardPage = new MainDashboardPage();
                mainDashboardPage.mainNavigation.ClickSubNavigationItem("Test Inputs", true);
                mainDashboardPage.mainRightSideFunctionalityContainer.ClickDynamicFlowTestInput("Tests.UI", "ADG - ADG Configurations");
                // Unlike the other tests, this page is constructed with a URL-specific path to the
                // AdvancedDataGrid component.
                RunFlowPage runFlowPage = new RunFlowPage(urlSpecficString: "FormControls/AdvancedDataGrid/component");

                SilverAdvancedDataGrid producerDataGridOne = new SilverAdvancedDataGrid(runFlowPage.Driver, "producerDataGrid1");

                // Both producer grids are exported in turn. With no assertion, success means
                // neither export call threw.
                producerDataGridOne.CllickButtomBarMenuItem("Export");

                SilverAdvancedDataGrid producerDataGridTwo = new SilverAdvancedDataGrid(runFlowPage.Driver, "producerDataGrid2");

                producerDataGridTwo.CllickButtomBarMenuItem("Export");
            }
            else
            {
                Assert.Pass("Test only works for Net5");
            }
        }

        /// <summary>
        /// Performs a single ClickOnEmptySpace on the React grid and asserts nothing itself, so it
        /// fails only if navigation, lookup or that click throws.
        /// </summary>
        [Test]
        [Author("Casey Example")]
        [Category("Form Controls", "Form List Controls", "Advanced Data Grid")]
        [Property("Framework", "React")]
        [Description("Regression test for issue 31469: React ADG deleting all rows when clicking on empty space")]
        [TestCase(TestName = "Issue 31469: Deleting all rows of React Advanced Data Grid when clicking next to grid")]
        public void TestIssue31469_React() {
            // The React grid is located by the component name "reactADG", which is shared with the
            // reorder test below.
            string gridId = "reactADG";
            MainDashboardPage mainDashboardPage = new MainDashboardPage();
            mainDashboardPage.mainNavigation.ClickSubNavigationItem("Test Inputs", true);
            mainDashboardPage.mainRightSideFunctionalityContainer.ClickDynamicFlowTestInput("Tests.UI", "ADG - ADG Configurations");
            RunFlowPage runFlowPage = new RunFlowPage();
            SilverAdvancedDataGridReact dataGridReact = new SilverAdvancedDataGridReact(runFlowPage.Driver, gridId);
            dataGridReact.ClickOnEmptySpace();
        }

        /// <summary>
        /// Checks row order in the React grid by reading the first column value of two rows in
        /// sequence.
        /// </summary>
        [Test]
        [Author("Riley Example")]
        [Category("Form Controls", "Form List Controls", "Advanced Data Grid")]
        [Property("Framework", "React")]
        [Description("Regression test for issue 31209: [React] ADG allows for reordering a row from multiple instances of same table and settings are lost after column refresh (mis-labeled as ADG saves to DB on add/delete of a row))")]
        [TestCase(TestName = "Issue 31209: React ADG can reorder across different instances of the same table")]
        public void TestIssue31209_React() {
            string gridId = "reactADG";
            MainDashboardPage mainDashboardPage = new MainDashboardPage();
            mainDashboardPage.mainNavigation.ClickSubNavigationItem("Test Inputs", true);
            mainDashboardPage.mainRightSideFunctionalityContainer.ClickDynamicFlowTestInput("Tests.UI", "ADG - ADG Configurations");
            RunFlowPage runFlowPage = new RunFlowPage();
            SilverAdvancedDataGridReact dataGridReact = new SilverAdvancedDataGridReact(runFlowPage.Driver, gridId);
            // GetRow's return value is discarded, so the assertion depends on calling GetRow
            // before GetRowColumnsValues. The first value read after GetRow(0) must be "A" and
            // after GetRow(1) must be "B". If the two rows swap places, the first assertion fails.
            dataGridReact.GetRow(0);
            Assert.AreEqual("A", dataGridReact.GetRowColumnsValues()[0]);
            dataGridReact.GetRow(1);
            Assert.AreEqual("B", dataGridReact.GetRowColumnsValues()[0]);
        }

        /// <summary>
        /// Angular counterpart of the reorder check, using SilverAdvancedDataGrid instead of the
        /// React wrapper.
        /// </summary>
        [Test]
        [Author("Riley Example")]
        [Category("Form Controls", "Form List Controls", "Advanced Data Grid")]
        [Property("Framework", "Angular")]
        [Description("Regression test for issue 31209: [React] ADG allows for reordering a row from multiple instances of same table and settings are lost after column refresh (mis-labeled as ADG saves to DB on add/delete of a row))")]
        [TestCase(TestName = "Issue 31209: Angular ADG can reorder across different instances of the same table")]
        public void TestIssue31209_Angular() {
            MainDashboardPage mainDashboardPage = new MainDashboardPage();
            mainDashboardPage.mainNavigation.ClickSubNavigationItem("Test Inputs", true);
            mainDashboardPage.mainRightSideFunctionalityContainer.ClickDynamicFlowTestInput("Tests.UI", "ADG - ADG Configurations");
            var runFlowPage = new RunFlowPage();
            // Named arguments select the "dataGrid1" component with newFramework set to true,
            // which differs from the two-argument form used in the other Angular tests.
            var dataGridOne = new SilverAdvancedDataGrid(driver: runFlowPage.Driver, componentUserName: "dataGrid1", newFramework: true);
            dataGridOne.GetRow(0);
            Assert.AreEqual("A", dataGridOne.GetRowColumnsValues()[0]);
            dataGridOne.GetRow(1);
            Assert.AreEqual("B", dataGridOne.GetRowColumnsValues()[0]);
        }
    }
}
