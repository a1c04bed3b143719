using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using static TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;
using System;
using System.Collections.Generic;
using System.Drawing;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class PageDesignerWebTest : BaseUnitTest
    {
        [Test]
        public void ChartPartOnPageTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var pageDesigner = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, PAGE_ID);
                pageDesigner.WaitUntilSpinnerGone();

                // drag the 'BarsChart' control on the page designer
                var grid = pageDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                // Cell (2, 1) of the root grid is expected to be empty so the drop lands in a free
                // cell; the position assertion below depends on that.
                Point emptyCellCoordinates = grid.GetCellCoordinates(2, 1);

                pageDesigner.LeftSideBar.ToolBox.DragAndDrop("Bars", grid, emptyCellCoordinates);
                grid.AssertControlPosition("Bars", emptyCellCoordinates);

                // assert fatal validation icon visibility, On adding 'BarsChart' control top right side fatal validation is appearing.
                Assert(pageDesigner.Validation.IsValidationDisplayed(), "Fail: Validation icon is not visible on the page designer under help center.");
                // Exactly one fatal validation is expected, the missing title on the new bars
                // chart; any other fatal entry on the page would break this count.
                pageDesigner.Validation.AssertFatalValidationCount(1);

                // click on the fatal validation icon
                pageDesigner.Validation.ClickOnFatalValidationIcon();

                // assert the fatal validation layer visibility
                Assert(pageDesigner.Validation.IsFatalValidationLayerDisplayed(5), "Fail: Fatal validation layer is not displayed after clicking on fatal validation icon.");

                // assert validation message on barsChartPart
                pageDesigner.Validation.AssertValidationOnEntity("Bars Chart [BarsChartPart]", new string[] { "You must specify a title" });

                // update the title of 'barsChartPart'
                var titleEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Chart Settings,Title]");
                // Setting the title clears the only fatal validation, which the zero count further
                // down relies on.
                titleEditor.Text = "Bars Chart Part";

                // assert the value under the title property of 'barsChartPart'
                titleEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Chart Settings,Title]");
                Assert(titleEditor.MatchTextWithWait("Bars Chart Part"), "Fail: Not getting entered value under the title property of barsChartPart, expected 'Bars Chart Part' but getting '" + titleEditor.Text + "'");

                // assert fatal validation icon invisibility, On setting the title of the 'Bars' control fatal validation will not appear.
                pageDesigner.Validation.AssertFatalValidationCount(0);

                // drag the 'LinesChart' control on the page designer.
                emptyCellCoordinates = grid.GetCellCoordinates(4, 1);
                pageDesigner.LeftSideBar.ToolBox.DragAndDrop("Lines", grid, emptyCellCoordinates);
                grid.AssertControlPosition("Lines", emptyCellCoordinates);

                // wait for loading of control properties on the right side window
                pageDesigner.RightSideBar.WaitForLoading();

                // assert the default title property of the linesChartPart is empty after dragging. 
                titleEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Chart Settings,Title]");
                // A new lines chart starts with an empty title, which shows the properties panel
                // now belongs to it rather than the bars chart.
                Assert(titleEditor.MatchTextWithWait(string.Empty), "Fail: Not getting empty text under the title property of LinesChartPart after dragging, getting title as'" + titleEditor.Text + "'");

                // update the 'SpecifyStepValue' property of 'lInesChartPart' as 'true'
                var specifyStepValueEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Specify Step Value");
                // The Step Value editor only appears after this is true, hence the loading wait
                // before it is looked up.
                specifyStepValueEditor.Value = true;
                Assert(specifyStepValueEditor.IsValueMatchedWithWait(true), "Fail: 'Specify Step Value' property is not set to true.");

                // wait for loading of control properties on the right side window
                pageDesigner.RightSideBar.WaitForLoading();

                // update the step value of LinesChartPart, by default the step value is 0.
                var stepValueEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Step Value");
                // Entered as text because the step value is edited through a text-based digits
                // editor.
                stepValueEditor.Text = "100";

                // assert the step value of LinesChartPart
                Assert(stepValueEditor.MatchTextWithWait("100"), "Fail: Not getting entered value under the 'Step Value' property of LinesChartPart' expected value as '100' getting '" + stepValueEditor.Text + "'.");

                // navigate to the previous portion of page tree by clicking on the 'Explorer' toggle button
                pageDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // The tree must finish loading before a node can be clicked by its label.
                pageDesigner.LeftSideBar.Explorer.NodeTree.WaitForTreeLoading();

                // click on the 'Bars Chart [BarsChartPart]' node 
                pageDesigner.LeftSideBar.Explorer.NodeTree.Click("Bars Chart [BarsChartPart]");

                // wait for loading of control properties on the right side window
                pageDesigner.RightSideBar.WaitForLoading();

                // update the 'SpecifyStepValue' property of 'BarsChartPart' as 'true'
                specifyStepValueEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Specify Step Value");
                // The bars chart needs its own step setting; the value set on the lines chart does
                // not carry over.
                specifyStepValueEditor.Value = true;
                Assert(specifyStepValueEditor.IsValueMatchedWithWait(true), "Fail: 'Specify Step Value' property is not set to true.");

                // wait for loading of control properties on the right side window
                pageDesigner.RightSideBar.WaitForLoading();

                // update the step value of BarsChartPart, by default the step value is 0.
                stepValueEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Step Value");
                stepValueEditor.Text = "1";

                // assert the step value of BarsChartPart
                Assert(stepValueEditor.MatchTextWithWait("1"), "Fail: Not getting entered value under the 'Step Value' property of BarsChartPart' expected value as '1' getting '" + stepValueEditor.Text + "'.");

                // update the 'showDataButton' property to 'true' for the 'BarsChartPart'
                var showDataButtonEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show data button");
                // Changing this property re-renders the grid, so the spinner wait is needed before
                // reading the editor again.
                showDataButtonEditor.Value = true;

                // wait for the grid rendering after changing the 'ShowDataButton' property of the barsChartPart
                pageDesigner.WaitUntilSpinnerGone();

                // assert the showDataButton property
                showDataButtonEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show data button");
                Assert(showDataButtonEditor.IsValueMatchedWithWait(true), "Fail: 'Show data button' property is not set to true.");
            });
        }

        [Test]
        public void HideGridContainerAndDefaultLayoutTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try so the finally block can see the id returned by the
                // create step.
                string elementId = null;

                // Navigate to the home page of portal
                var homePage = new HomePage(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3", "List");
                homePage.WaitForPortalSpinner();

                // The try must follow the portal spinner wait so cleanup only runs once navigation
                // has settled; elementId stays null if the create step throws, and the finally
                // still runs Delete with that null id.
                try
                {
                    // A fresh Guid suffix keeps the page name unique, so repeated or parallel runs
                    // never collide on the row looked up by name below.
                    string elementName = string.Format("DummyPg_{0}", Guid.NewGuid());

                    // assert default container for page
                    elementId = FormDesignerWebTest.AssertDefaultContainerOnForm(homePage, driver, "Page/Dashboard", "Page", elementName, "GridLayout");

                    // Edit the created page
                    homePage.WaitUntilSpinnerGone();
                    // The row is found by the unique name generated above.
                    homePage.ListPageGridView.ExecuteActionForRow(elementName, "Edit Page");

                    // Navigate to the opened page designer layer
                    var pageDesigner = new PageDesigner(driver);
                    // Confirms the designer opened for the page just created, not one left open
                    // from an earlier step.
                    pageDesigner.Header.AssertEntityName(elementName, "Fail: Correct page designer is not loaded.");

                    // search for the grid container in the part toolbox
                    pageDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Grid";
                    // Submitting triggers the search; the tree wait that follows is needed because
                    // the node list reloads asynchronously and would otherwise be read stale.
                    pageDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                    pageDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();

                    // assert the visibility of the grid containter on toolbox.
                    Assert(pageDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Grid", false, 2), "Fail: Grid container is present under the toolbox of page designer.");

                }
                finally
                {
                    // Delete the created element
                    new ORM<ElementRegistration>().Delete(elementId);
                }
            });
        }

        /// <summary>
        /// Checks that both parts show control edges exactly when controlEdgesDisplayed is true;
        /// the argument 2 is passed through to HasEdges for each part.
        /// </summary>
        private static void AssertControlEdges(FlowRunSilverPart flowRunSilverPart, ReportViewerPart reportViewerPart, bool controlEdgesDisplayed = false)
        {
            // Used only in failure messages: when edges are expected, the text reads "is Not
            // displayed", matching the failing case.
            string controlEdgesStatus = controlEdgesDisplayed ? "Not" : string.Empty;

            // assert the control edges of flowRunSilverPart
            Assert(flowRunSilverPart.HasEdges(2) == controlEdgesDisplayed, string.Format("Fail: Control edges is {0} displayed for the flowRunSilverPart when the 'Show Control Edges' is set to {1}.", controlEdgesStatus, controlEdgesDisplayed));

            // assert the control edges of reportViewerPart
            Assert(reportViewerPart.HasEdges(2) == controlEdgesDisplayed, string.Format("Fail: Control edges is {0} displayed for the reportViewerPart when the 'Show Control Edges' is set to {1}.", controlEdgesStatus, controlEdgesDisplayed));
        }
    }
}
