/*
 * Drives a browser through Selenium's RemoteWebDriver to check eleven kinds of report chart part
 * on portal pages, in five NUnit tests. Two tests click a point on each chart, open the drill-down
 * dialog that click raises, switch the dialog to rich-text or text-list view and compare its rows
 * with fixed strings, then close it before the next chart. Three tests start from charts showing
 * no data, run server-side flows through FlowEngine to add records, and check which chart labels
 * appear with or without a page reload. Those three run their flows inside try/finally so a delete
 * flow follows even when an assertion throws.
 */
#nullable disable
#pragma warning disable 
using System;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Interactions;
using support = OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Reports
{
    /// <summary>
    /// Groups the tests under the "Page Controls" category. Each test keeps all of its state in
    /// local variables inside the delegate it hands to WebTestRunner.RunTest, so no state is shared
    /// between tests other than the data on the server that the flows add and remove.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class CommonChartPartsTest : BaseUnitTest
    {
        /// <summary>
        /// Clicks one data point on each of the eleven chart parts and checks the drill-down dialog
        /// in rich-text (blurb) view. The same sequence repeats per chart: assert the point exists,
        /// click it, bind a DrillReportDialog by its expected title, switch the view, assert it
        /// loaded, compare rows, close, and assert the dialog closed. Each step depends on the one
        /// before, so the order must not change.
        /// </summary>
        [Test]
        public void DrillDownAsRichTextViewTest()
        {
            // RunTest supplies the driver to this delegate; every page object below is built from
            // that driver. The trailing null and false arguments are passed through unchanged, and
            // the same pair is used by all five tests.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Both variables end up pointing at the same page object; currentpage is the one
                // the rest of the delegate uses for lookups and for binding dialogs.
                HomePage rootPage = null;
                HomePage currentpage = null;
                // Opens the page by passing the driver, an identifier and the page name; the name
                // selects the page whose chart parts are configured to drill down into rich-text
                // view.
                rootPage = (HomePage) new HomePage(driver, "ecbe1938-9116-11ea-ab6f-0c9d9266b5e4" /*Home UI*/, "PageWithDrillDownAsRichTextView");
                // Waits for the portal spinner with an explicit ten-second limit before any chart
                // is looked up, so lookups do not run against a page that is still loading.
                rootPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                currentpage = (HomePage) rootPage;
                // Each chart part is resolved once by its identifier and typed as its page-model
                // class, and the resulting variables are reused for every later step. Because the
                // page is never reloaded in this test, these objects stay valid for the whole
                // delegate.
                AreasChartPart com_99891cf3f14840a690037538b4b000ab = currentpage.GetComponentByID<AreasChartPart>("a664f0e4-1426-455e-a3e5-7c40a501f9e8" /* Areas chart part */);
                BarsChartPart com_43bf99c1822148ed8b498d09dbb85264 = currentpage.GetComponentByID<BarsChartPart>("1adc944c-d66a-4f90-8a3d-02cd0fbf3a3b" /* Bars chart part */);
                BubblesChartPart com_6b5297477abd4c5c8ade44c93fbbf1a2 = currentpage.GetComponentByID<BubblesChartPart>("15ca6e7b-6c22-48b0-a8e2-5d87d2cb6f74" /* Bubbles chart part */);
                ColumnsChartPart com_bd5728b747e947d79b4112ee590d2b76 = currentpage.GetComponentByID<ColumnsChartPart>("2f608794-d01c-46dd-8db8-e6681e1834f2" /* Columns chart part */);
                DotsChartPart com_c06a09da702d493b825f84c11e04143e = currentpage.GetComponentByID<DotsChartPart>("7cb59501-2960-4e31-b4ab-e3a7088e4695" /* Dots chart part */);
                LinesChartPart com_10b5cd70a04b46de9dc3c15b0fbbd390 = currentpage.GetComponentByID<LinesChartPart>("7a6517ca-472c-4164-b425-01ef1fe98f5e" /* Lines chart part */);
                MixedBarsChartPart com_fc72f38bc02f40bca8b26426b1acfa7c = currentpage.GetComponentByID<MixedBarsChartPart>("3fc8d597-d859-4355-a297-d1e147cdbd95" /* Mixed bars chart part */);
                SimpleBarsChartPart com_ad6d912b4b7a4bbc91e0167459041f85 = currentpage.GetComponentByID<SimpleBarsChartPart>("40a352ba-935f-476f-8438-c643cde8245e" /* Simple bars chart part */);
                StackedBarsChartPart com_3e59f786a5244cecb51808ad39f5895f = currentpage.GetComponentByID<StackedBarsChartPart>("5729f30b-d81d-4a43-b75f-ac237f66bfc7" /* Stacked bars chart part */);
                PiesChartPart com_c892c382ba5148e99d5b8c82ba9a5c8d = currentpage.GetComponentByID<PiesChartPart>("6ed93641-708e-45a4-87ca-0aeb04c0181d" /* Pies chart part */);
                RingsChartPart com_969ab4da43da490d90e85e9b2766ddaf = currentpage.GetComponentByID<RingsChartPart>("de095297-0900-4a8b-a585-a926d9c303df" /* Rings chart part */);
                // Asserts the marker is present before clicking it, so a chart that rendered
                // without that point fails here with a readable message instead of inside the
                // click.
                FrameworkUnitTestAssertion.Assert(com_99891cf3f14840a690037538b4b000ab.AreaChart.HasIntersectionMarkerOnAxis("Madhura 1", "1"), "Fail: Intersection marker is not displayed at (Madhura 1,1) on areasChartPart.");
                // Selects the marker by index 1 here, whereas the text-view test selects the same
                // marker on the areas chart by its two axis labels.
                com_99891cf3f14840a690037538b4b000ab.AreaChart.ClickOnIntersectionMarker(1);
                // The dialog is bound by the title the click should raise, in the form
                // "Count(first_name) x <first name> data". The name in the title is the first name
                // from the clicked label without its count suffix. A label ending in " 1" pairs
                // with a dialog expected to list one record with that first name.
                DrillReportDialog areaCharDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Madhura data");
                // Switching the viewer to Blurb must come before the BlurbView checks below,
                // because those checks look at the rich-text view and not at whichever view the
                // dialog opened in.
                areaCharDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                // Confirms the rich-text view finished loading before its rows are compared, so a
                // slow load fails with this message instead of as a row mismatch.
                FrameworkUnitTestAssertion.Assert(areaCharDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on intersection marker on areas chart, when drill down view is set as 'Rich Text' view.");
                // Each expected string is one record, with its fields joined by "\r\n" in the
                // order First Name, Age, Height, Is Married. Height is written with nine decimals,
                // for example 5.500000000. The text-list test expects the same record with single
                // spaces in place of the line breaks. The final 2 is passed unchanged in every row
                // comparison in this file.
                areaCharDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {"First Name: Madhura\r\nAge: 25\r\nHeight: 5.500000000\r\nIs Married: False"}, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on intersection marker on areas chart.", 2);
                // Every dialog is closed, and confirmed closed on the next line, before the next
                // chart is clicked. Several charts raise dialogs with identical titles (bars, dots
                // and simple bars share one), so a dialog left open could not be told apart from
                // the next one by title.
                areaCharDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(areaCharDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The bars chart is checked and clicked through its Y-axis label, because the
                // categories run along Y on this chart.
                FrameworkUnitTestAssertion.Assert(com_43bf99c1822148ed8b498d09dbb85264.BarChart.HasBarTrackerViaOnY_Axis("Shubham 1"), "Fail: Bar tracker is not displayed at 'Shubham 1' Y_Axis label on barsChartPart.");
                com_43bf99c1822148ed8b498d09dbb85264.BarChart.ClickOnBarTrackerViaY_AxisLabel("Shubham 1");
                // Same title as the dots and simple-bars dialogs later on; this is why the dialog
                // opened here must be closed first.
                DrillReportDialog barChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Shubham data");
                barChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(barChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on bar tracker of bars chart, when drill down view is set as 'Rich Text' view.");
                barChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {"First Name: Shubham\r\nAge: 22\r\nHeight: 6.200000000\r\nIs Married: False"}, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on bar tracker on bars chart.", 2);
                barChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(barChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The bubble tracker is addressed by two values, an axis label and a second
                // coordinate. Here the label ends in " 2" and the second value is "2", and the
                // dialog is expected to list two records.
                FrameworkUnitTestAssertion.Assert(com_6b5297477abd4c5c8ade44c93fbbf1a2.BubblesChart.HasBubbleTrackerOnAxis("Aditya 2", "2"), "Fail: Bubble tracker is not displayed at (Aditya 2,2) on bubblesChartPart.");
                com_6b5297477abd4c5c8ade44c93fbbf1a2.BubblesChart.ClickOnBubbleTracker("Aditya 2", "2");
                DrillReportDialog bubbleChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Aditya data");
                bubbleChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(bubbleChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on bubble tracker of bubbles chart, when drill down view is set as 'Rich Text' view.");
                // Two expected strings, one per record with the same first name, which matches the
                // " 2" suffix on the clicked label. The lines and stacked-bars dialogs below
                // expect the same two records.
                bubbleChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {
                    "First Name: Aditya\r\nAge: 30\r\nHeight: 5.800000000\r\nIs Married: True",
                    "First Name: Aditya\r\nAge: 27\r\nHeight: 6.000000000\r\nIs Married: False"
                }, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on bubble tracker on bubbles chart.", 2);
                bubbleChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(bubbleChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The columns chart is checked through Y-axis label "1" rather than a name label.
                // The second argument, 5, is passed only to this presence check; the click on the
                // next line takes the label alone.
                FrameworkUnitTestAssertion.Assert(com_bd5728b747e947d79b4112ee590d2b76.ColumnChart.HasColumnsTrackerViaY_AxisLabel("1", 5), "Fail: Column tracker is not displayed at '1' Y_Axis label on columnsChartPart.");
                com_bd5728b747e947d79b4112ee590d2b76.ColumnChart.ClickOnColumnsTrackerViaY_AxisLabel("1");
                DrillReportDialog columnChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Aashay data");
                columnChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(columnChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on column tracker of columns chart, when drill down view is set as 'Rich Text' view.");
                columnChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {"First Name: Aashay\r\nAge: 30\r\nHeight: 5.100000000\r\nIs Married: True"}, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on column tracker on columns chart.", 2);
                columnChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(columnChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The dots chart uses the same two-label marker addressing as the areas chart and
                // opens the same dialog title as the bars chart.
                FrameworkUnitTestAssertion.Assert(com_c06a09da702d493b825f84c11e04143e.DotChart.HasIntersectionMarkerOnAxis("Shubham 1", "1"), "Fail: Intersection marker is not displayed at (Shubham 1,1) on dotsChartPart.");
                com_c06a09da702d493b825f84c11e04143e.DotChart.ClickOnIntersectionMarker("Shubham 1", "1");
                DrillReportDialog dotsChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Shubham data");
                dotsChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(dotsChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on intersection marker on dots chart, when drill down view is set as 'Rich Text' view.");
                dotsChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {"First Name: Shubham\r\nAge: 22\r\nHeight: 6.200000000\r\nIs Married: False"}, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on intersection marker on dots chart.", 2);
                dotsChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(dotsChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The lines chart part is reached through a property named DotChart, as on the
                // dots chart part, and is driven with the same marker calls. Here the point is
                // addressed with a label ending in " 2" and a second value of "2".
                FrameworkUnitTestAssertion.Assert(com_10b5cd70a04b46de9dc3c15b0fbbd390.DotChart.HasIntersectionMarkerOnAxis("Aditya 2", "2"), "Fail: Intersection marker is not displayed at (Aditya 2,1) on linesChartPart.");
                com_10b5cd70a04b46de9dc3c15b0fbbd390.DotChart.ClickOnIntersectionMarker("Aditya 2", "2");
                DrillReportDialog lineChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Aditya data");
                lineChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(lineChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on intersection marker on lines chart, when drill down view is set as 'Rich Text' view.");
                lineChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {
                    "First Name: Aditya\r\nAge: 30\r\nHeight: 5.800000000\r\nIs Married: True",
                    "First Name: Aditya\r\nAge: 27\r\nHeight: 6.000000000\r\nIs Married: False"
                }, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on intersection marker on lines chart.", 2);
                lineChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(lineChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The mixed-bars part is reached through its ColumnChart property but driven with
                // the bar-tracker methods used on the bars charts. The point is addressed by
                // Y-axis label "1", and the dialog expected is the same one the columns chart
                // raised.
                FrameworkUnitTestAssertion.Assert(com_fc72f38bc02f40bca8b26426b1acfa7c.ColumnChart.HasBarTrackerViaOnY_Axis("1"), "Fail: Bar tracker is not displayed at 'Madhura 1' Y_Axis label on mixedBarsChartPart.");
                com_fc72f38bc02f40bca8b26426b1acfa7c.ColumnChart.ClickOnBarTrackerViaY_AxisLabel("1");
                DrillReportDialog mixedBarChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Aashay data");
                mixedBarChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(mixedBarChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on column tracker of columns chart, when drill down view is set as 'Rich Text' view.");
                mixedBarChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {"First Name: Aashay\r\nAge: 30\r\nHeight: 5.100000000\r\nIs Married: True"}, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on column tracker on columns chart.", 2);
                mixedBarChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(mixedBarChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The simple-bars part goes through BarChart with the same label as the bars
                // chart, and it expects the same single record.
                FrameworkUnitTestAssertion.Assert(com_ad6d912b4b7a4bbc91e0167459041f85.BarChart.HasBarTrackerViaOnY_Axis("Shubham 1"), "Fail: Bar tracker is not displayed at 'Shubham 1' Y_Axis label on simpleBarsChartPart.");
                com_ad6d912b4b7a4bbc91e0167459041f85.BarChart.ClickOnBarTrackerViaY_AxisLabel("Shubham 1");
                DrillReportDialog simpleBarChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Shubham data");
                simpleBarChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(simpleBarChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on bar tracker of simple bars chart, when drill down view is set as 'Rich Text' view.");
                simpleBarChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {"First Name: Shubham\r\nAge: 22\r\nHeight: 6.200000000\r\nIs Married: False"}, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on bar tracker on simple bars chart.", 2);
                simpleBarChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(simpleBarChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The stacked-bars click uses a label ending in " 2", so the dialog below is
                // expected to list two records.
                FrameworkUnitTestAssertion.Assert(com_3e59f786a5244cecb51808ad39f5895f.BarChart.HasBarTrackerViaOnY_Axis("Aditya 2"), "Fail: Bar tracker is not displayed at 'Aditya 2' Y_Axis label on stackedBarsChartPart.");
                com_3e59f786a5244cecb51808ad39f5895f.BarChart.ClickOnBarTrackerViaY_AxisLabel("Aditya 2");
                DrillReportDialog stackedBarChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Aditya data");
                stackedBarChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(stackedBarChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on bar tracker of stacked bars chart, when drill down view is set as 'Rich Text' view.");
                stackedBarChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {
                    "First Name: Aditya\r\nAge: 30\r\nHeight: 5.800000000\r\nIs Married: True",
                    "First Name: Aditya\r\nAge: 27\r\nHeight: 6.000000000\r\nIs Married: False"
                }, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on bar tracker on stacked bars chart.", 2);
                stackedBarChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(stackedBarChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The pie chart gets no presence assertion before its click, so there is no
                // dedicated failure message for a missing slice. The slice is chosen by index 2,
                // and the dialog expected for it lists the same single record as the areas chart.
                com_c892c382ba5148e99d5b8c82ba9a5c8d.PieChart.ClickOnPieTrackerByIndex(2);
                DrillReportDialog pieChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Madhura data");
                pieChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(pieChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on pie tracker of pie chart, when drill down view is set as 'Rich Text' view.");
                pieChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] { "First Name: Madhura\r\nAge: 25\r\nHeight: 5.500000000\r\nIs Married: False" }, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on pie tracker on pie chart.", 2);
                pieChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(pieChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The ring part is reached through a PieChart property and its slice is chosen by
                // its visible text instead of an index. The text ends in " 1" and pairs with a
                // one-record dialog.
                com_969ab4da43da490d90e85e9b2766ddaf.PieChart.ClickOnPieTrackerByText("Aashay 1");
                DrillReportDialog ringChartDrillReportInRichTextView = new DrillReportDialog(currentpage, "Count(first_name) x Aashay data");
                ringChartDrillReportInRichTextView.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(ringChartDrillReportInRichTextView.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Rich text view is not loaded on report drill down dialog which is opened after clicking on column tracker of columns chart, when drill down view is set as 'Rich Text' view.");
                // Expects the same record as the columns and mixed-bars dialogs. The failure
                // messages on this and the line above read the same as those for the columns
                // chart.
                ringChartDrillReportInRichTextView.ReportViewerPart.BlurbView.AssertExpectedRowValues(new string [] {"First Name: Aashay\r\nAge: 30\r\nHeight: 5.100000000\r\nIs Married: True"}, "Fail: Expected data is not displayed on rich text view drill down which is opened after clicking on column tracker on columns chart.", 2);
                ringChartDrillReportInRichTextView.Close();
                FrameworkUnitTestAssertion.Assert(ringChartDrillReportInRichTextView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
            }, null, false);
        }

        /// <summary>
        /// Repeats the drill-down sequence of the rich-text test against a page configured for
        /// text-list drill-downs. The chart identifiers and clicked points are the same, but the
        /// viewer is switched to Text and rows are expected on one line each.
        /// </summary>
        [Test]
        public void DrillDownAsTextViewTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage rootPage = null;
                HomePage currentpage = null;
                // Reuses the identifier from the rich-text test but with a different page name,
                // and that name is what selects the text-list configuration.
                rootPage = (HomePage) new HomePage(driver, "ecbe1938-9116-11ea-ab6f-0c9d9266b5e4" /*Home UI*/, "PageWithDrillDownAsTextListView");
                // Same explicit ten-second spinner wait as the rich-text test, so all chart
                // lookups happen after the portal finishes loading.
                rootPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                currentpage = (HomePage) rootPage;
                AreasChartPart com_99891cf3f14840a690037538b4b000ab = currentpage.GetComponentByID<AreasChartPart>("a664f0e4-1426-455e-a3e5-7c40a501f9e8" /* Areas chart part */);
                BarsChartPart com_43bf99c1822148ed8b498d09dbb85264 = currentpage.GetComponentByID<BarsChartPart>("1adc944c-d66a-4f90-8a3d-02cd0fbf3a3b" /* Bars chart part */);
                BubblesChartPart com_6b5297477abd4c5c8ade44c93fbbf1a2 = currentpage.GetComponentByID<BubblesChartPart>("15ca6e7b-6c22-48b0-a8e2-5d87d2cb6f74" /* Bubbles chart part */);
                ColumnsChartPart com_bd5728b747e947d79b4112ee590d2b76 = currentpage.GetComponentByID<ColumnsChartPart>("2f608794-d01c-46dd-8db8-e6681e1834f2" /* Columns chart part */);
                DotsChartPart com_c06a09da702d493b825f84c11e04143e = currentpage.GetComponentByID<DotsChartPart>("7cb59501-2960-4e31-b4ab-e3a7088e4695" /* Dots chart part */);
                LinesChartPart com_10b5cd70a04b46de9dc3c15b0fbbd390 = currentpage.GetComponentByID<LinesChartPart>("7a6517ca-472c-4164-b425-01ef1fe98f5e" /* Lines chart part */);
                MixedBarsChartPart com_fc72f38bc02f40bca8b26426b1acfa7c = currentpage.GetComponentByID<MixedBarsChartPart>("3fc8d597-d859-4355-a297-d1e147cdbd95" /* Mixed bars chart part */);
                SimpleBarsChartPart com_ad6d912b4b7a4bbc91e0167459041f85 = currentpage.GetComponentByID<SimpleBarsChartPart>("40a352ba-935f-476f-8438-c643cde8245e" /* Simple bars chart part */);
                StackedBarsChartPart com_3e59f786a5244cecb51808ad39f5895f = currentpage.GetComponentByID<StackedBarsChartPart>("5729f30b-d81d-4a43-b75f-ac237f66bfc7" /* Stacked bars chart part */);
                PiesChartPart com_c892c382ba5148e99d5b8c82ba9a5c8d = currentpage.GetComponentByID<PiesChartPart>("6ed93641-708e-45a4-87ca-0aeb04c0181d" /* Pies chart part */);
                RingsChartPart com_969ab4da43da490d90e85e9b2766ddaf = currentpage.GetComponentByID<RingsChartPart>("de095297-0900-4a8b-a585-a926d9c303df" /* Rings chart part */);
                FrameworkUnitTestAssertion.Assert(com_99891cf3f14840a690037538b4b000ab.AreaChart.HasIntersectionMarkerOnAxis("Madhura 1", "1"), "Fail: Intersection marker is not displayed at (Madhura 1,1) on areasChartPart.");
                // Selects the areas marker by its two axis labels, the same pair the presence
                // check on the line above used, rather than by index.
                com_99891cf3f14840a690037538b4b000ab.AreaChart.ClickOnIntersectionMarker("Madhura 1", "1");
                DrillReportDialog areaCharDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Madhura data");
                // Switches to Text before the TextView checks. The rich-text test sets Blurb at
                // this point instead, and the two views are read through different properties,
                // TextView and BlurbView.
                areaCharDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(areaCharDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on intersection marker on areas chart, when drill down view is set as 'Text List' view.");
                // The pieces concatenate into one line with a single space between fields and none
                // at the end. For example, "First Name: X " + "Age: 25 " + "Height: 5.500000000 "
                // + "Is Married: False" becomes "First Name: X Age: 25 Height: 5.500000000 Is
                // Married: False", which is the rich-text string with each "\r\n" replaced by a
                // space.
                areaCharDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {"First Name: Madhura " +
                        "Age: 25 " +
                        "Height: 5.500000000 " +
                        "Is Married: False"}, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on intersection marker on areas chart.", 2);
                areaCharDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(areaCharDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                FrameworkUnitTestAssertion.Assert(com_43bf99c1822148ed8b498d09dbb85264.BarChart.HasBarTrackerViaOnY_Axis("Shubham 1"), "Fail: Bar tracker is not displayed at 'Shubham 1' Y_Axis label on barsChartPart.");
                com_43bf99c1822148ed8b498d09dbb85264.BarChart.ClickOnBarTrackerViaY_AxisLabel("Shubham 1");
                DrillReportDialog barChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Shubham data");
                barChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(barChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on bar tracker of bars chart, when drill down view is set as 'Text List' view.");
                // Same record as the bars chart in the rich-text test, flattened to one
                // space-separated line.
                barChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {"First Name: Shubham " +
                        "Age: 22 " +
                        "Height: 6.200000000 " +
                        "Is Married: False"}, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on bar tracker on bars chart.", 2);
                barChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(barChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                FrameworkUnitTestAssertion.Assert(com_6b5297477abd4c5c8ade44c93fbbf1a2.BubblesChart.HasBubbleTrackerOnAxis("Aditya 2", "2"), "Fail: Bubble tracker is not displayed at (Aditya 2,2) on bubblesChartPart.");
                com_6b5297477abd4c5c8ade44c93fbbf1a2.BubblesChart.ClickOnBubbleTracker("Aditya 2", "2");
                DrillReportDialog bubbleChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Aditya data");
                bubbleChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(bubbleChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on bubble tracker of bubbles chart, when drill down view is set as 'Text List' view.");
                // Written as single literals rather than concatenated pieces, but each forms the
                // same one-line shape. There is one string per record for a label ending in " 2".
                bubbleChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {
                    "First Name: Aditya Age: 30 Height: 5.800000000 Is Married: True",
                    "First Name: Aditya Age: 27 Height: 6.000000000 Is Married: False"
                }, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on bubble tracker on bubbles chart.", 2);
                bubbleChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(bubbleChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The columns chart check and click through Y-axis label "1" are identical to the
                // rich-text test; only the view mode and the expected format differ.
                FrameworkUnitTestAssertion.Assert(com_bd5728b747e947d79b4112ee590d2b76.ColumnChart.HasColumnsTrackerViaY_AxisLabel("1", 5), "Fail: Column tracker is not displayed at '1' Y_Axis label on columnsChartPart.");
                com_bd5728b747e947d79b4112ee590d2b76.ColumnChart.ClickOnColumnsTrackerViaY_AxisLabel("1");
                DrillReportDialog columnChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Aashay data");
                columnChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(columnChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on column tracker of columns chart, when drill down view is set as 'Text List' view.");
                columnChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {"First Name: Aashay " +
                        "Age: 30 " +
                        "Height: 5.100000000 " +
                        "Is Married: True"}, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on column tracker on columns chart.", 2);
                columnChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(columnChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                FrameworkUnitTestAssertion.Assert(com_c06a09da702d493b825f84c11e04143e.DotChart.HasIntersectionMarkerOnAxis("Shubham 1", "1"), "Fail: Intersection marker is not displayed at (Shubham 1,1) on dotsChartPart.");
                com_c06a09da702d493b825f84c11e04143e.DotChart.ClickOnIntersectionMarker("Shubham 1", "1");
                DrillReportDialog dotsChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Shubham data");
                dotsChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(dotsChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on intersection marker on dots chart, when drill down view is set as 'Text List' view.");
                dotsChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {"First Name: Shubham " +
                        "Age: 22 " +
                        "Height: 6.200000000 " +
                        "Is Married: False"}, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on intersection marker on dots chart.", 2);
                dotsChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(dotsChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The lines part is again reached through DotChart and addressed by the same label
                // and value pair as in the rich-text test.
                FrameworkUnitTestAssertion.Assert(com_10b5cd70a04b46de9dc3c15b0fbbd390.DotChart.HasIntersectionMarkerOnAxis("Aditya 2", "2"), "Fail: Intersection marker is not displayed at (Aditya 2,1) on linesChartPart.");
                com_10b5cd70a04b46de9dc3c15b0fbbd390.DotChart.ClickOnIntersectionMarker("Aditya 2", "2");
                DrillReportDialog lineChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Aditya data");
                lineChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(lineChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on intersection marker on lines chart, when drill down view is set as 'Text List' view.");
                lineChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {
                    "First Name: Aditya Age: 30 Height: 5.800000000 Is Married: True",
                    "First Name: Aditya Age: 27 Height: 6.000000000 Is Married: False"
                }, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on intersection marker on lines chart.", 2);
                lineChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(lineChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The mixed-bars part is clicked by Y-axis label "1" through ColumnChart with the
                // bar-tracker methods, as in the rich-text test.
                FrameworkUnitTestAssertion.Assert(com_fc72f38bc02f40bca8b26426b1acfa7c.ColumnChart.HasBarTrackerViaOnY_Axis("1"), "Fail: Bar tracker is not displayed at 'Aashay 1' Y_Axis label on mixedBarsChartPart.");
                com_fc72f38bc02f40bca8b26426b1acfa7c.ColumnChart.ClickOnBarTrackerViaY_AxisLabel("1");
                DrillReportDialog mixedBarChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Aashay data");
                mixedBarChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(mixedBarChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on column tracker of columns chart, when drill down view is set as 'Text List' view.");
                mixedBarChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {"First Name: Aashay " +
                        "Age: 30 " +
                        "Height: 5.100000000 " +
                        "Is Married: True"}, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on column tracker on columns chart.", 2);
                mixedBarChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(mixedBarChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                FrameworkUnitTestAssertion.Assert(com_ad6d912b4b7a4bbc91e0167459041f85.BarChart.HasBarTrackerViaOnY_Axis("Shubham 1"), "Fail: Bar tracker is not displayed at 'Shubham 1' Y_Axis label on simpleBarsChartPart.");
                com_ad6d912b4b7a4bbc91e0167459041f85.BarChart.ClickOnBarTrackerViaY_AxisLabel("Shubham 1");
                DrillReportDialog simpleBarChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Shubham data");
                simpleBarChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(simpleBarChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on bar tracker of simple bars chart, when drill down view is set as 'Text List' view.");
                simpleBarChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {"First Name: Shubham " +
                        "Age: 22 " +
                        "Height: 6.200000000 " +
                        "Is Married: False"}, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on bar tracker on simple bars chart.", 2);
                simpleBarChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(simpleBarChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // Stacked bars: the label ends in " 2", and two one-line records are expected
                // below.
                FrameworkUnitTestAssertion.Assert(com_3e59f786a5244cecb51808ad39f5895f.BarChart.HasBarTrackerViaOnY_Axis("Aditya 2"), "Fail: Bar tracker is not displayed at 'Aditya 2' Y_Axis label on stackedBarsChartPart.");
                com_3e59f786a5244cecb51808ad39f5895f.BarChart.ClickOnBarTrackerViaY_AxisLabel("Aditya 2");
                DrillReportDialog stackedBarChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Aditya data");
                stackedBarChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(stackedBarChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on bar tracker of stacked bars chart, when drill down view is set as 'Text List' view.");
                stackedBarChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] {
                    "First Name: Aditya Age: 30 Height: 5.800000000 Is Married: True",
                    "First Name: Aditya Age: 27 Height: 6.000000000 Is Married: False"
                }, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on bar tracker on stacked bars chart.", 2);
                stackedBarChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(stackedBarChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The pie slice at index 2 is clicked with no prior presence check, the same as in
                // the rich-text test.
                com_c892c382ba5148e99d5b8c82ba9a5c8d.PieChart.ClickOnPieTrackerByIndex(2);
                DrillReportDialog pieChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Madhura data");
                pieChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(pieChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on pie tracker of pie chart, when drill down view is set as 'Text List' view.");
                pieChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] { "First Name: Madhura Age: 25 Height: 5.500000000 Is Married: False" }, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on pie tracker on pie chart.", 2);
                pieChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(pieChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
                // The ring slice is selected by text, and the single expected record below is
                // written as one literal.
                com_969ab4da43da490d90e85e9b2766ddaf.PieChart.ClickOnPieTrackerByText("Aashay 1");
                DrillReportDialog ringChartDrillReportInTextListView = new DrillReportDialog(currentpage, "Count(first_name) x Aashay data");
                ringChartDrillReportInTextListView.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(ringChartDrillReportInTextListView.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Text list view is not loaded on report drill down dialog which is opened after clicking on column tracker of columns chart, when drill down view is set as 'Text List' view.");
                ringChartDrillReportInTextListView.ReportViewerPart.TextView.AssertExpectedRowValues(new string [] { "First Name: Aashay Age: 30 Height: 5.100000000 Is Married: True" }, "Fail: Expected data is not displayed on text list view drill down which is opened after clicking on column tracker on columns chart.", 2);
                ringChartDrillReportInTextListView.Close();
                FrameworkUnitTestAssertion.Assert(ringChartDrillReportInTextListView.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");
            }, null, false);
        }

        /// <summary>
        /// Checks that every chart part refreshes by itself when data arrives, without any reload.
        /// The test asserts all charts start empty, runs a flow that adds data, and then expects
        /// the new label on each chart. No RefreshPage call appears in this test, so the labels can
        /// only come from the charts' own refresh.
        /// </summary>
        [Test]
        public void AutoRefreshChartPartsTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage rootPage = null;
                HomePage currentpage = null;
                // A different page and identifier from the drill-down tests. The chart part
                // identifiers below are also different, and they are the same set used by the two
                // refresh tests that follow.
                rootPage = (HomePage) new HomePage(driver, "84551e9f-5153-11e9-9c74-902b34b3f4ae" /*Home UI*/, "AutoRefreshChartPart");
                // Called without an argument, unlike the ten-second wait in the drill-down tests,
                // so the default limit of WaitForPortalSpinner applies.
                rootPage.WaitForPortalSpinner();
                currentpage = (HomePage) rootPage;
                // The eleven chart parts are looked up once and reused after the flow runs, which
                // relies on the page not being reloaded in between.
                AreasChartPart areaChartPart = currentpage.GetComponentByID<AreasChartPart>("03339410-062b-46c1-96bf-22c855f7ef9b" /* Areas chart part */);
                BarsChartPart barChartPart = currentpage.GetComponentByID<BarsChartPart>("543e31c0-0bd4-45a3-8061-057d3fca1eb3" /* Bars chart part */);
                BubblesChartPart bubbleChartPart = currentpage.GetComponentByID<BubblesChartPart>("c45bc9c6-023b-4722-add9-95af3a040615" /* Bubbles chart part */);
                ColumnsChartPart columnChartPart = currentpage.GetComponentByID<ColumnsChartPart>("5464ac50-c1db-4074-ae6e-d6767083171c" /* Columns chart part */);
                SimpleBarsChartPart simpleBarChartPart = currentpage.GetComponentByID<SimpleBarsChartPart>("3fcaa517-758e-4a20-915e-473c0e0d7be2" /* Simple bars chart part */);
                StackedBarsChartPart stackedBarChartPart = currentpage.GetComponentByID<StackedBarsChartPart>("c3ca2ca2-405d-4e61-aad3-e91f4e593d7e" /* Stacked bars chart part */);
                RingsChartPart ringsChartPart = currentpage.GetComponentByID<RingsChartPart>("e65e015e-65ef-4534-8c06-4769be634675" /* Rings chart part */);
                DotsChartPart dotsChartPart = currentpage.GetComponentByID<DotsChartPart>("3d312cbd-69b6-4833-8a08-6da09fd1c429" /* Dots chart part */);
                LinesChartPart linesChartPart = currentpage.GetComponentByID<LinesChartPart>("3bc9c907-cde8-4262-adb1-e1adb8d60f53" /* Lines chart part */);
                MixedBarsChartPart mixedBarsChartPart = currentpage.GetComponentByID<MixedBarsChartPart>("c02c716c-6e9a-4248-8759-2425c711b16c" /* Mixed bars chart part */);
                PiesChartPart pieChartPart = currentpage.GetComponentByID<PiesChartPart>("2a827acf-41b0-46a9-8f8c-7f75bbff889a" /* Pies chart part */);
                // The no-data baseline proves the label checked later did not already exist. These
                // asserts sit outside the try because no data has been added yet, so a failure
                // here leaves nothing to clean up. Each check passes 5 to the wait-based no-data
                // test.
                FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the area chart part.");
                FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the bar chart part.");
                FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the bubble chart part.");
                FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the column chart part.");
                FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the simple bar chart part.");
                FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the stacked bar chart part.");
                FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the ring chart part.");
                FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the dot chart part.");
                FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the line chart part.");
                FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the mixed bar chart part.");
                FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the pie chart part.");
                // The try opens only once data is about to be added, so the delete flow in the
                // finally runs whether the label checks pass or throw, and the added records do
                // not outlive the test.
                try
                {
                    // Starts the flow that adds the data through FlowEngine. The chart checks that
                    // follow depend on it having been started first.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae" /*Flow which add data after 8 seconds*/);
                    // Waits for the page spinner to clear before the label checks, so they do not
                    // inspect charts that are mid-refresh.
                    currentpage.WaitUntilSpinnerGone();
                    // The area chart check passes 10 while every later check in the block passes
                    // 0; the same pairing recurs in each refresh block of this class.
                    FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasAxisLabel("Martin 1", 10), "Fail: 'Martin 1' axis label is not displayed on the area chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the bar chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the bubble chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the column chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the simple bar chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the stacked bar chart part, hence it not auto refreshed after 8 sec.");
                    // The ring and pie charts are checked with HasPieLabel instead of HasAxisLabel
                    // because their labels belong to slices, not axes.
                    FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasPieLabel("Martin 1", 0), "Fail: 'Martin 1' ring label is not displayed on the ring chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the dot chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the line chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the mixed bar chart part, hence it not auto refreshed after 8 sec.");
                    FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasPieLabel("Martin 1", 0), "Fail: 'Martin 1' pie label is not displayed on the pie chart part, hence it not auto refreshed after 8 sec.");
                }
                finally
                {
                    // Runs the delete flow even when an assertion above has thrown. The
                    // AnyFolderChange test runs this same delete flow after starting the same add
                    // flow.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae" /*Flow to delete data*/);
                }
            }, null, false);
        }

        /// <summary>
        /// Checks that chart parts refresh when an entity they contain changes, that they keep
        /// their data when records are added in a different folder, and that a page reload then
        /// shows the newer data. Both add flows run inside the try, so the single delete flow in
        /// the finally covers both.
        /// </summary>
        [Test]
        public void ChartPartsRefreshOnContainedEntityChangeTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage rootPage = null;
                HomePage currentpage = null;
                // Opens the page configured for contained-entity refresh. The chart part
                // identifiers below match those in the auto-refresh test.
                rootPage = (HomePage) new HomePage(driver, "020af059-7654-11e9-9c78-902b34b3f4ae" /*Home UI*/, "ChartsPartRefreshOnContainedEntityChange");
                rootPage.WaitForPortalSpinner();
                currentpage = (HomePage) rootPage;
                // The chart objects from this first lookup serve the first two blocks of
                // assertions; they are fetched again after the page reload further down.
                AreasChartPart areaChartPart = currentpage.GetComponentByID<AreasChartPart>("03339410-062b-46c1-96bf-22c855f7ef9b" /* Areas chart part */);
                BarsChartPart barChartPart = currentpage.GetComponentByID<BarsChartPart>("543e31c0-0bd4-45a3-8061-057d3fca1eb3" /* Bars chart part */);
                BubblesChartPart bubbleChartPart = currentpage.GetComponentByID<BubblesChartPart>("c45bc9c6-023b-4722-add9-95af3a040615" /* Bubbles chart part */);
                ColumnsChartPart columnChartPart = currentpage.GetComponentByID<ColumnsChartPart>("5464ac50-c1db-4074-ae6e-d6767083171c" /* Columns chart part */);
                SimpleBarsChartPart simpleBarChartPart = currentpage.GetComponentByID<SimpleBarsChartPart>("3fcaa517-758e-4a20-915e-473c0e0d7be2" /* Simple bars chart part */);
                StackedBarsChartPart stackedBarChartPart = currentpage.GetComponentByID<StackedBarsChartPart>("c3ca2ca2-405d-4e61-aad3-e91f4e593d7e" /* Stacked bars chart part */);
                RingsChartPart ringsChartPart = currentpage.GetComponentByID<RingsChartPart>("e65e015e-65ef-4534-8c06-4769be634675" /* Rings chart part */);
                DotsChartPart dotsChartPart = currentpage.GetComponentByID<DotsChartPart>("3d312cbd-69b6-4833-8a08-6da09fd1c429" /* Dots chart part */);
                LinesChartPart linesChartPart = currentpage.GetComponentByID<LinesChartPart>("3bc9c907-cde8-4262-adb1-e1adb8d60f53" /* Lines chart part */);
                MixedBarsChartPart mixedBarsChartPart = currentpage.GetComponentByID<MixedBarsChartPart>("c02c716c-6e9a-4248-8759-2425c711b16c" /* Mixed bars chart part */);
                PiesChartPart pieChartPart = currentpage.GetComponentByID<PiesChartPart>("2a827acf-41b0-46a9-8f8c-7f75bbff889a" /* Pies chart part */);
                // The empty baseline; as in the auto-refresh test, it lies outside the try because
                // nothing has been added yet.
                FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the area chart part.");
                FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the bar chart part.");
                FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the bubble chart part.");
                FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the column chart part.");
                FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the simple bar chart part.");
                FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the stacked bar chart part.");
                FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the ring chart part.");
                FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the dot chart part.");
                FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the line chart part.");
                FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the mixed bar chart part.");
                FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the pie chart part.");
                try
                {
                    // The first flow adds data that the charts are expected to show without a
                    // reload.
                    FlowEngine.StartSyncFlow("cb7e225b-7725-11e9-9c79-902b34b3f4ae" /*Flow to add data*/);
                    currentpage.WaitUntilSpinnerGone();
                    // Each chart must show the label ending in " 1" after the first flow. This is
                    // the contained-entity refresh being tested.
                    FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasAxisLabel("Max 1", 10), "Fail: 'Max 1' axis label is not displayed on the area chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the bar chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the bubble chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the column chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the simple bar chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the stacked bar chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasPieLabel("Max 1", 0), "Fail: 'Max 1' ring label is not displayed on the ring chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the dot chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the line chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the mixed bar chart part, hence it not refreshed on contained entity change.");
                    FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasPieLabel("Max 1", 0), "Fail: 'Max 1' pie label is not displayed on the pie chart part, hence it not refreshed on contained entity change.");
                    // The second flow adds data in another folder; the spinner wait that follows
                    // lets any refresh it might trigger finish before the checks run.
                    FlowEngine.StartSyncFlow("37d04127-53b8-11ea-9cad-902b34b3f4ae" /*Flow to add data in different folder*/);
                    currentpage.WaitUntilSpinnerGone();
                    // These asserts require the label ending in " 1" to still be present after the
                    // second flow. They do not assert that the label ending in " 2" is absent.
                    FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasAxisLabel("Max 1", 10), "Fail: 'Max 1' axis label is not displayed on the area chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the bar chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the bubble chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the column chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the simple bar chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the stacked bar chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasPieLabel("Max 1", 0), "Fail: 'Max 1' ring label is not displayed on the ring chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the dot chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the line chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasAxisLabel("Max 1", 0), "Fail: 'Max 1' axis label is not displayed on the mixed bar chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasPieLabel("Max 1", 0), "Fail: 'Max 1' pie label is not displayed on the pie chart part, hence it refreshed when adding data on the different folder where page is not present.");
                    // Reloads through the navigation bar and waits for the spinner, so the charts
                    // render afresh from current data.
                    currentpage.TopBar.NavigationBar.RefreshPage();
                    currentpage.WaitUntilSpinnerGone();
                    // Every chart part is looked up again after the reload. References Selenium
                    // returned before a reload go stale, so the objects from the first lookup are
                    // replaced rather than reused.
                    areaChartPart = currentpage.GetComponentByID<AreasChartPart>("03339410-062b-46c1-96bf-22c855f7ef9b" /* Areas chart part */);
                    barChartPart = currentpage.GetComponentByID<BarsChartPart>("543e31c0-0bd4-45a3-8061-057d3fca1eb3" /* Bars chart part */);
                    bubbleChartPart = currentpage.GetComponentByID<BubblesChartPart>("c45bc9c6-023b-4722-add9-95af3a040615" /* Bubbles chart part */);
                    columnChartPart = currentpage.GetComponentByID<ColumnsChartPart>("5464ac50-c1db-4074-ae6e-d6767083171c" /* Columns chart part */);
                    simpleBarChartPart = currentpage.GetComponentByID<SimpleBarsChartPart>("3fcaa517-758e-4a20-915e-473c0e0d7be2" /* Simple bars chart part */);
                    stackedBarChartPart = currentpage.GetComponentByID<StackedBarsChartPart>("c3ca2ca2-405d-4e61-aad3-e91f4e593d7e" /* Stacked bars chart part */);
                    ringsChartPart = currentpage.GetComponentByID<RingsChartPart>("e65e015e-65ef-4534-8c06-4769be634675" /* Rings chart part */);
                    dotsChartPart = currentpage.GetComponentByID<DotsChartPart>("3d312cbd-69b6-4833-8a08-6da09fd1c429" /* Dots chart part */);
                    linesChartPart = currentpage.GetComponentByID<LinesChartPart>("3bc9c907-cde8-4262-adb1-e1adb8d60f53" /* Lines chart part */);
                    mixedBarsChartPart = currentpage.GetComponentByID<MixedBarsChartPart>("c02c716c-6e9a-4248-8759-2425c711b16c" /* Mixed bars chart part */);
                    pieChartPart = currentpage.GetComponentByID<PiesChartPart>("2a827acf-41b0-46a9-8f8c-7f75bbff889a" /* Pies chart part */);
                    // After the reload each chart must show the label ending in " 2", which the
                    // second flow added, in addition to whatever it showed before.
                    FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasAxisLabel("Max 2", 10), "Fail: After refreshing page correct updated data is not displayed on area chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on bar chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on bubble chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on columns chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on simple bar chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on stacked bar chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasPieLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on ring chart part, 'Max 2' ring label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on dot chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on line chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasAxisLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on mixed bar chart part, 'Max 2' axis label is not displayed.");
                    FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasPieLabel("Max 2", 0), "Fail: After refreshing page correct updated data is not displayed on pie chart part, 'Max 2' pie label is not displayed.");
                }
                finally
                {
                    // This delete flow runs after both add flows and differs from the one used by
                    // the auto-refresh and any-folder tests.
                    FlowEngine.StartSyncFlow("e48991b4-77b2-11e9-9c79-902b34b3f4ae" /*Flow to delete data*/);
                }
            }, null, false);
        }

        /// <summary>
        /// Checks chart parts configured to refresh on folder changes. The same add flow the
        /// auto-refresh test uses must leave these charts empty, while a flow that creates data in
        /// a Temp folder must make the new label appear without any reload.
        /// </summary>
        [Test]
        public void ChartPartsRefreshOnAnyFolderChangeTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage rootPage = null;
                HomePage currentpage = null;
                // Opens the page configured for any-folder refresh; the chart part identifiers
                // match the two previous refresh tests.
                rootPage = (HomePage) new HomePage(driver, "d9044fe9-516d-11e9-9c74-902b34b3f4ae" /*Home UI*/, "ChartsPartRefreshOnAnyFolderChange");
                rootPage.WaitForPortalSpinner();
                currentpage = (HomePage) rootPage;
                AreasChartPart areaChartPart = currentpage.GetComponentByID<AreasChartPart>("03339410-062b-46c1-96bf-22c855f7ef9b" /* Areas chart part */);
                BarsChartPart barChartPart = currentpage.GetComponentByID<BarsChartPart>("543e31c0-0bd4-45a3-8061-057d3fca1eb3" /* Bars chart part */);
                BubblesChartPart bubbleChartPart = currentpage.GetComponentByID<BubblesChartPart>("c45bc9c6-023b-4722-add9-95af3a040615" /* Bubbles chart part */);
                ColumnsChartPart columnChartPart = currentpage.GetComponentByID<ColumnsChartPart>("5464ac50-c1db-4074-ae6e-d6767083171c" /* Columns chart part */);
                SimpleBarsChartPart simpleBarChartPart = currentpage.GetComponentByID<SimpleBarsChartPart>("3fcaa517-758e-4a20-915e-473c0e0d7be2" /* Simple bars chart part */);
                StackedBarsChartPart stackedBarChartPart = currentpage.GetComponentByID<StackedBarsChartPart>("c3ca2ca2-405d-4e61-aad3-e91f4e593d7e" /* Stacked bars chart part */);
                RingsChartPart ringsChartPart = currentpage.GetComponentByID<RingsChartPart>("e65e015e-65ef-4534-8c06-4769be634675" /* Rings chart part */);
                DotsChartPart dotsChartPart = currentpage.GetComponentByID<DotsChartPart>("3d312cbd-69b6-4833-8a08-6da09fd1c429" /* Dots chart part */);
                LinesChartPart linesChartPart = currentpage.GetComponentByID<LinesChartPart>("3bc9c907-cde8-4262-adb1-e1adb8d60f53" /* Lines chart part */);
                MixedBarsChartPart mixedBarsChartPart = currentpage.GetComponentByID<MixedBarsChartPart>("c02c716c-6e9a-4248-8759-2425c711b16c" /* Mixed bars chart part */);
                PiesChartPart pieChartPart = currentpage.GetComponentByID<PiesChartPart>("2a827acf-41b0-46a9-8f8c-7f75bbff889a" /* Pies chart part */);
                // Empty baseline, outside the try, for the same reason as in the other refresh
                // tests.
                FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the area chart part.");
                FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the bar chart part.");
                FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the bubble chart part.");
                FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the column chart part.");
                FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the simple bar chart part.");
                FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the stacked bar chart part.");
                FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the ring chart part.");
                FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the dot chart part.");
                FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the line chart part.");
                FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the mixed bar chart part.");
                FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on the pie chart part.");
                try
                {
                    // The same add flow the auto-refresh test uses; here it is expected not to
                    // change what these charts show. No spinner wait follows it.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae" /*Flow which add data after 8 seconds*/);
                    // Each chart must still report no data after that flow, using the same wait
                    // argument of 5 as the baseline checks.
                    FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the area chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the bar chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the bubble chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the column chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the simple bar chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the stacked bar chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the ring chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the dot chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the line chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the mixed bar chart part which will refresh on any folder change event.");
                    FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed after running a flow which adds data on another folder with only send folder change event, on the pie chart part which will refresh on any folder change event.");
                    // Creates data in the Temp folder; the spinner wait follows so the label
                    // checks see the charts after they refresh.
                    FlowEngine.StartSyncFlow("afdc07bc-7586-11e9-9c78-902b34b3f4ae" /*Flow to create data in Temp folder*/);
                    currentpage.WaitUntilSpinnerGone();
                    // Each chart must show the label ending in " 1" after the Temp-folder flow,
                    // with no page reload in this test.
                    FrameworkUnitTestAssertion.Assert(areaChartPart.AreaChart.HasAxisLabel("Martin 1", 10), "Fail: 'Martin 1' axis label is not displayed on the area chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(barChartPart.BarChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the bar chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(bubbleChartPart.BubblesChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the bubble chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(columnChartPart.ColumnChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the column chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(simpleBarChartPart.BarChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the simple bar chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(stackedBarChartPart.BarChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the stacked bar chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(ringsChartPart.PieChart.HasPieLabel("Martin 1", 0), "Fail: 'Martin 1' ring label is not displayed on the ring chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(dotsChartPart.DotChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the dot chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(linesChartPart.DotChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the line chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(mixedBarsChartPart.ColumnChart.HasAxisLabel("Martin 1", 0), "Fail: 'Martin 1' axis label is not displayed on the mixed bar chart part, it does not refreshed when adding new sub folder.");
                    FrameworkUnitTestAssertion.Assert(pieChartPart.PieChart.HasPieLabel("Martin 1", 0), "Fail: 'Martin 1' pie label is not displayed on the pie chart part, it does not refreshed when adding new sub folder.");
                }
                finally
                {
                    // Runs the same delete flow as the auto-refresh test, since the same add flow
                    // ran here, even if an assertion has thrown.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae" /*Flow to delete data*/);
                    // Removes the folder that the Temp-folder flow created, matched by three
                    // equality conditions on the containing folder field, the folder name "Temp"
                    // and the creator field. This removal runs after the delete flow and is not
                    // covered by it.
                    new ORM<Folder>().Delete(
                            new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "f8382a2d-7582-11e9-9c78-902b34b3f4ae" /*Temp_test_data folder*/),
                            new FieldWhereCondition("entity_name", QueryMatchType.Equals, "Temp"),
                            new FieldWhereCondition("created_by", QueryMatchType.Equals, "admin@company.example"));
                }
            }, null, false);
        }
    }
}
