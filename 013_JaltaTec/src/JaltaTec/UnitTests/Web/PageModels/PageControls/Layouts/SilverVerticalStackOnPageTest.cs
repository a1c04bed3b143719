/*
 * Checks vertical stack layouts on stored test pages inside WebTestRunner browser sessions.
 * BasicTest follows the same pattern as the other layout tests: it looks up three stacks by ID and
 * asserts load, enabled child, exact size, disabled state and initial visibility.
 * ConstrainChildrenVerticallyPropertyTest opens two pages in the same folder that differ in how
 * the stack constrains its children. On each page it switches two report viewer parts to matrix
 * view, then asserts their rendered heights and intersecting column counts.
 */
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Layouts
{
    [FrameworkUnitTestCategory("Page Controls", "Page Layouts")]
    [TestFixture]
    public class SilverVerticalStackOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // Arrange
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Assign
                HomePage page = new HomePage(driver, "72a4ecb9-f3f7-11e9-97d0-902b34399dbf", "BasicTestPage");
                // The first stack is measured and must be enabled and visible, the second must be
                // disabled, and the third must start hidden.
                SilverVerticalStack firstVerticalStack = page.GetComponentByID<SilverVerticalStack>("c94b06e8-e735-4621-ba34-cc174e64b416"),
                                         secondVerticalStack = page.GetComponentByID<SilverVerticalStack>("08ff1f09-5566-47fe-b0a8-4fb63982b5cd"),
                                         thirdVerticalStack = page.GetComponentByID<SilverVerticalStack>("5f179f96-064d-4805-ae26-1f96784a04bd");
                RichTextPart firstRichTextPart = page.GetComponentByID<RichTextPart>("4b0f360a-bf9d-4a49-83ee-2cef15039cfe");
                SilverTextBlock silverTextBlock = page.GetComponentByID<SilverTextBlock>("c1b9f08a-3fd4-45ab-9a3a-3a25c6ac0f75");
                // Assert
                FrameworkUnitTestAssertion.Assert(firstVerticalStack.IsLoaded, $"Fail: VerticalStack layout is not loaded on the page.");

                FrameworkUnitTestAssertion.Assert(firstRichTextPart.IsEnable, $"Fail: RichTextPart control present inside verticalStack layout is not enabled.");

                // Compared exactly against 150 by 180; the message prints whatever size was
                // rendered.
                FrameworkUnitTestAssertion.Assert(firstVerticalStack.Size.Height == 150, $"Fail: VerticalStack layout is not loaded in given height. Given height '150', loaded in height '{firstVerticalStack.Size.Height}'");

                FrameworkUnitTestAssertion.Assert(firstVerticalStack.Size.Width == 180, $"Fail: VerticalStack layout is not loaded in given width. Given width '180', loaded in width '{firstVerticalStack.Size.Width}'");

                FrameworkUnitTestAssertion.Assert(!firstVerticalStack.IsDisabled(), $"Fail: VerticalStack layout is not expected to be disabled.");

                FrameworkUnitTestAssertion.Assert(secondVerticalStack.IsDisabled(), $"Fail: VerticalStack layout is expected to be disabled.");

                // This text block sits under the disabled stack and must still be loaded and
                // visible.
                FrameworkUnitTestAssertion.Assert(silverTextBlock.IsLoaded && silverTextBlock.IsVisible, $"Fail: silverLabel is expected to be loaded under disabled layout.");

                FrameworkUnitTestAssertion.Assert(firstVerticalStack.IsVisibleWithWait(), $"Fail: VerticalStack layout is not visible when its initially visible property is set to true.");

                // The wait-based check gives the page time to settle before the third stack is
                // judged hidden.
                FrameworkUnitTestAssertion.Assert(thirdVerticalStack.IsHiddenWithWait(), $"Fail: VerticalStack layout is not hidden when its initially visible property is set to false.");
            });
        }

        /// <summary>
        /// Both pages hold two report viewer parts. With children unconstrained, both parts must be
        /// 725 high; with children constrained, both must be 322 high. In both cases each matrix
        /// must report 5 intersecting columns, so the setting may change height but not column
        /// count.
        /// </summary>
        [Test]
        public void ConstrainChildrenVerticallyPropertyTest()
        {
            // Arrange
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Assign
                HomePage page = new HomePage(driver, "72a4ecb9-f3f7-11e9-97d0-902b34399dbf", "PageWithConstrainChildrenVerticallyAsFalse");
                // Waiting for the spinner first means the component lookups and mode switches run
                // only after the page has finished loading.
                page.WaitUntilSpinnerGone();
                ReportViewerPart firstReportViewerPart = page.GetComponentByID<ReportViewerPart>("741c1b77-fda9-451b-be2a-ad01f2a0f4b5");
                // The view mode is set to Matrix before MatrixView is queried, because every later
                // check reads the matrix view.
                firstReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: firstReportViewerPart is not loaded with default matrix view on the page.");

                ReportViewerPart secondReportViewerPart = page.GetComponentByID<ReportViewerPart>("c0dab23c-8183-464d-8d71-a324127c2bb0");
                secondReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(secondReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: secondReportViewerPart is not loaded with default matrix view on the page.");

                // expectedHeight and actualHeight are reused. Here 725 is compared against both
                // parts in turn; later both are reset for the second page, where 322 is expected.
                int expectedHeight = 725;
                int actualHeight = firstReportViewerPart.Size.Height;
                // Assert firstReportViewerPart height

                FrameworkUnitTestAssertion.Assert(actualHeight == expectedHeight, $"Fail: firstReportViewerPart is not loaded in full size when the 'Constrain Children Vertically' property is set to false, expected height as '{expectedHeight}', but getting '{actualHeight}'");

                // Assert secondReportViewerPart height
                actualHeight = secondReportViewerPart.Size.Height;
                FrameworkUnitTestAssertion.Assert(actualHeight == expectedHeight, $"Fail: secondReportViewerPart is not loaded in full size when the 'Constrain Children Vertically' property is set to false, expected height as '{expectedHeight}', but getting '{actualHeight}'");

                // The column count is asserted on both parts so that each viewer is checked on its
                // own, not only the first.
                int actualIntersectingColumn = firstReportViewerPart.ReportViewer.MatrixView.GetIntersectingColumnsCount();
                FrameworkUnitTestAssertion.Assert(actualIntersectingColumn == 5, $"Fail: Not getting expected intersecting column on the firstReportViewerPart, expected intersecting column as '5', but getting '{actualIntersectingColumn}'");

                actualIntersectingColumn = secondReportViewerPart.ReportViewer.MatrixView.GetIntersectingColumnsCount();
                FrameworkUnitTestAssertion.Assert(actualIntersectingColumn == 5, $"Fail: Not getting expected intersecting column on the secondReportViewerPart, expected intersecting column as '5', but getting '{actualIntersectingColumn}'");

                // Assign
                page = new HomePage(driver, new HomePageOptions() { FolderId = "72a4ecb9-f3f7-11e9-97d0-902b34399dbf", PageName = "PageWithConstrainChildrenVerticallyAsTrue" });
                // The new HomePage replaces the old one, so both parts are looked up again from it
                // instead of reusing references taken from the previous page.
                page.WaitUntilSpinnerGone();
                // On this page the second part has a different component ID, while the first part
                // below keeps the same ID as on the earlier page.
                secondReportViewerPart = page.GetComponentByID<ReportViewerPart>("99b113da-563c-4d09-9c2c-1b2b47e4c501");
                secondReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(secondReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: secondReportViewerPart is not loaded with default matrix view on the page.");

                firstReportViewerPart = page.GetComponentByID<ReportViewerPart>("741c1b77-fda9-451b-be2a-ad01f2a0f4b5");
                firstReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: firstReportViewerPart is not loaded with default matrix view on the page.");

                // Both parts are held to the same constrained height of 322, against 725 on the
                // unconstrained page.
                expectedHeight = 322;
                actualHeight = firstReportViewerPart.Size.Height;
                // Assert firstReportViewerPart height

                FrameworkUnitTestAssertion.Assert(actualHeight == expectedHeight, $"Fail: firstReportViewerPart is not loaded in full size when the 'Constrain Children Vertically' property is set to true, expected height as '{expectedHeight}', but getting '{actualHeight}'");

                // Assert secondReportViewerPart height
                actualHeight = secondReportViewerPart.Size.Height;

                FrameworkUnitTestAssertion.Assert(actualHeight == expectedHeight, $"Fail: secondReportViewerPart is not loaded in full size when the 'Constrain Children Vertically' property is set to true, expected height as '{expectedHeight}', but getting '{actualHeight}'");

                // The column counts must stay at 5 after constraining, matching the values on the
                // unconstrained page.
                actualIntersectingColumn = firstReportViewerPart.ReportViewer.MatrixView.GetIntersectingColumnsCount();
                FrameworkUnitTestAssertion.Assert(actualIntersectingColumn == 5, $"Fail: Not getting expected intersecting column on the firstReportViewerPart, expected intersecting column as '5', but getting '{actualIntersectingColumn}'");

                actualIntersectingColumn = secondReportViewerPart.ReportViewer.MatrixView.GetIntersectingColumnsCount();
                FrameworkUnitTestAssertion.Assert(actualIntersectingColumn == 5, $"Fail: Not getting expected intersecting column on the secondReportViewerPart, expected intersecting column as '5', but getting '{actualIntersectingColumn}'");

            });
        }
    }
}
