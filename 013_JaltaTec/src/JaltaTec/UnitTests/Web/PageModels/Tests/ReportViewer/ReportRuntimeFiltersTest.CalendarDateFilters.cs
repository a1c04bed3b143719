/*
 * Runs browser tests of date runtime filters on report viewers shown in grid mode. Each test opens
 * a portal page by folder ID and page name and looks up one or two report viewer parts by
 * component ID. It checks the rows shown first, then opens the grid filter layer, sets a date
 * editor and applies it. The result is compared with an expected 'First Name' or 'Employee Name'
 * list, or the no-data message is expected. Each test resets every viewer's report header dialog
 * in a finally block, so cleanup runs even when an assertion throws. Only the first test starts
 * flows and builds its dates from DateTime.Today; the others use fixed calendar dates.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
	public partial class ReportRuntimeFiltersTest : BaseUnitTest
	{
		/// <summary>
		/// Tests the Less Than Or Equal To filter on one viewer and Greater Than Or Equal To on
		/// another, with dates offset from today. Traced together, the expected lists fix the rows
		/// relative to today: one is dated exactly today, one exactly two days ahead, one exactly
		/// three days back, one one or two days back, and two lie between four and twelve days
		/// back.
		/// </summary>
		[Test]
		public void DateTimeFiltersOnDBQuerySourcedReport()
		{
			string pageName = "RuntimeFilterOnDBQuerySourcedReport";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				// Started with a null DataPair array before the page opens; the finally block
				// starts a different flow ID.
				FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3", (DataPair[])null);

				// Passes its own folder ID where the other tests use RUNTIME_FILTER_FOLDER_ID.
				HomePage homePage = new HomePage(driver, "a9f2d049-ac9a-11ea-94f1-1c1b0d5450bd", pageName);
				homePage.WaitForPortalSpinner();

				// SetMode returns the part, so lookup and the switch to grid happen in one
				// expression; the other tests set ReportViewMode on the inner viewer instead. This
				// viewer gets the ≤ filters, the next one the ≥ filters.
				ReportViewerPart defaultReportViewer = homePage.GetComponentByID<ReportViewerPart>("878820e6-0998-4c3f-88be-7d329b3e4012").SetMode(ReportViewMode.Grid);

				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("f31c204c-8e9e-4fd0-9c8c-4fbfd941e87d").SetMode(ReportViewMode.Grid);

				// Only this viewer's spinner is awaited; the second viewer is first read after its
				// own filter is applied.
				defaultReportViewer.ReportViewer.WaitUntilSpinnerGone();
				// The try makes the flow start and both resets in finally run even if an assertion
				// fails.
				try
				{
					// DateTime.Today has a time of midnight, so every boundary derived from it
					// below is also midnight of its day.
					DateTime todayDate = DateTime.Today;
					// Each round reopens the filter layer, sets the editor found by its data label
					// and applies; SetRuntimeFilter returns the layer, hence the chain. At today,
					// five rows pass.
					defaultReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
						.SetRuntimeFilter<DateAndTimeEditor>("dob Less Than Or Equal To - Value", todayDate)
						.Apply();
					defaultReportViewer.ReportViewer.GridView.AssertColumnValues("Employee Name", 0,
						new string[] { "Amitabh", "Rajesh", "Sanjeev", "Pran", "Shammi" },
						"Fail :'Employee Name' column values are not matching on first time report loading as initial value to runtime filter: "
						+ "LessThanEqualTo set to : Todays Date " + todayDate.ToShortDateString(), 10, false);

					// Three days back: of the five rows at today, the row dated today and the row
					// one or two days back drop out, leaving three.
					DateTime previousDate = todayDate.AddDays(-3);
					defaultReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
						.SetRuntimeFilter<DateAndTimeEditor>("dob Less Than Or Equal To - Value", previousDate)
						.Apply();
					defaultReportViewer.ReportViewer.GridView.AssertColumnValues("Employee Name", 0,
						new string[] { "Sanjeev", "Pran", "Shammi" },
						"Fail :'Employee Name' column values are not matching on runtime filter: "
						+ "LessThanEqualTo set to : Date " + previousDate.ToShortDateString(), 10, false);

					// Two days ahead adds back those two rows plus the one dated exactly today+2,
					// giving six, the full set these two viewers ever show.
					DateTime nextDate = todayDate.AddDays(2);
					defaultReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
						.SetRuntimeFilter<DateAndTimeEditor>("dob Less Than Or Equal To - Value", nextDate)
						.Apply();
					defaultReportViewer.ReportViewer.GridView.AssertColumnValues("Employee Name", 0,
						new string[] { "Amitabh", "Aamir", "Rajesh", "Sanjeev", "Pran", "Shammi" },
						"Fail :'Employee Name' column values are not matching on runtime filter: "
						+ "LessThanEqualTo set to : Date " + nextDate.ToShortDateString(), 10, false);

					// previousDate is today−3, so this is today−13; the no-data check means no row
					// lies on or before that day.
					DateTime beforeTenDays = previousDate.AddDays(-10);
					defaultReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
						.SetRuntimeFilter<DateAndTimeEditor>("dob Less Than Or Equal To - Value", beforeTenDays)
						.Apply();
					FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.HasNoDataWithWait(5),
						"Fail: No data message is not shown "
						+ "LessThanEqualTo filter value set to too old date: " + beforeTenDays.ToShortDateString());

					// On the second viewer at today, only the row dated today and the one two days
					// ahead pass.
					reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
						.SetRuntimeFilter<DateAndTimeEditor>("dob Greater Than Or Equal To - Value", todayDate)
						.Apply();
					reportViewer.ReportViewer.GridView.AssertColumnValues("Employee Name", 0,
						new string[] { "Amitabh", "Aamir" },
						"Fail :'Employee Name' column values are not matching on first time report loading as initial value to runtime filter: "
						+ "GreaterThanEqualTo set to : Todays Date " + todayDate.ToShortDateString(), 10, false);

					// Recomputes the same today−3 value; it admits the row dated exactly that day
					// and the one in between, so four rows.
					previousDate = todayDate.AddDays(-3);
					reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
						.SetRuntimeFilter<DateAndTimeEditor>("dob Greater Than Or Equal To - Value", previousDate)
						.Apply();
					reportViewer.ReportViewer.GridView.AssertColumnValues("Employee Name", 0,
						new string[] { "Amitabh", "Aamir", "Rajesh", "Sanjeev" },
						"Fail :'Employee Name' column values are not matching on runtime filter: "
						+ "GreaterThanEqualTo set to : Date " + previousDate.ToShortDateString(), 10, false);

					// At today+2 only the row dated exactly that day is left; the row dated today
					// drops out.
					nextDate = todayDate.AddDays(2);
					reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
						.SetRuntimeFilter<DateAndTimeEditor>("dob Greater Than Or Equal To - Value", nextDate)
						.Apply();
					reportViewer.ReportViewer.GridView.AssertColumnValues("Employee Name", 0,
						new string[] { "Aamir" },
						"Fail :'Employee Name' column values are not matching on runtime filter: "
						+ "GreaterThanEqualTo set to : Date " + nextDate.ToShortDateString(), 10, false);

					// nextDate is today+2, so this is today+12, after every row, hence the no-data
					// check.
					DateTime afterTenDays = nextDate.AddDays(10);
					reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter()
							.SetRuntimeFilter<DateAndTimeEditor>("dob Greater Than Or Equal To - Value", afterTenDays)
							.Apply();
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: No data message is not shown "
						+ "GreaterThanEqualTo filter value set to far in future date: " + afterTenDays.ToShortDateString());
				}
				finally
				{
					// Runs before the resets, with a flow ID different from the one started at the
					// top.
					FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb", (DataPair[])null);
					// The second viewer's reset runs only if this call does not throw.
					defaultReportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}, null, false);
		}

		/// <summary>
		/// Tests Less Than on one viewer and Less Than Or Equal To on another, picking dates
		/// through the DateEditor calendar popup. The last test in this file checks the same
		/// boundaries and expected names through CalendarEditor values.
		/// </summary>
		[Test]
		public void LessThanDateAndLessThanOrEqualToDateFilter()
		{
			string pageName = "LessThanAndLessThanEqualToDateFilterPage";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				// The page name selects which page in the shared runtime filter folder is opened.
				HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				// Waits with an explicit two-second timeout, unlike the parameterless call in the
				// first test.
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("2552c159-6c01-4ae2-b90b-dc6dc0ae6e92");
				// Grid mode is set before any assertion reads GridView.
				reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				ReportViewerPart reportViewer1 = homePage.GetComponentByID<ReportViewerPart>("e059ecdd-471e-41f1-bd27-6db3b0596cbb");
				reportViewer1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				try
				{
					// Both viewers show these five rows on first load, with one first name
					// appearing twice; the array is reused for the second viewer's first check.
					string[] firstNameColumn = new string[] { "Mira", "Samir", "Arun", "Anil", "Arun" };
					reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstNameColumn,
						"Fail : First Name Column values are not matching on first time report loading as according to set datepicker filter(i.e; "
						+ "DateOfBirthLessThan"
						+ ") value there is no record present.", 5, false);

					// Kept in a variable because the editor is found through its PropertyGrid and
					// Apply is called on it after the date is chosen.
					GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();

					// DateEditor labels here carry no " - Value" suffix, unlike the CalendarEditor
					// labels elsewhere.
					DateEditor dobLessThan = filterLayer.PropertyGrid.GetEditorByDataLabel<DateEditor>("Date of Birth Less Than");
					// The date is chosen by clicking through the calendar rather than by assigning
					// a value.
					dobLessThan.DateControl.OpenCalendarAndSelectDate(new DateTime(1995, 1, 1), true, true);
					filterLayer.Apply();

					// The strict boundary leaves three of the five rows.
					reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Mira", "Anil", "Arun" },
						"First Name Column values are not matching when runtime filter set to : " + "DateOfBirthLessThan"
						+ " set to : 1/1/1995", 5, false);

					reportViewer1.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstNameColumn,
						"Fail : First Name Column values are not matching on first time report loading as according to set datepicker filter(i.e; "
						+ "DateOfBirthLessThanOrEqualTo" + ") value there is no record present.", 5, false);

					// Reassigned to the second viewer's layer; the first layer is not used after
					// this.
					filterLayer = reportViewer1.ReportViewer.ReportHeader.ClickOnGridFilter();
					DateEditor dobLessThanOrEqualTo = filterLayer.PropertyGrid.GetEditorByDataLabel<DateEditor>("Date of Birth Less Than Or Equal To");
					dobLessThanOrEqualTo.DateControl
						.OpenCalendarAndSelectDate(new DateTime(1995, 11, 11), true, true);
					filterLayer.Apply();
					// The inclusive, later boundary keeps four rows: only one of the two rows
					// sharing a first name passes.
					reportViewer1.ReportViewer.GridView.AssertColumnValues("First Name", 0,
						new string[] { "Mira", "Samir", "Anil", "Arun" },
						"First Name Column values are not matching when runtime filter set to : " + "DateOfBirthLessThanOrEqualTo"
						+ " set to : 11/11/1995", 5, false);

				}
				finally
				{
					// Both viewers are reset whether or not the checks passed.
					reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewer1.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}, null, false);
		}

		/// <summary>
		/// Tests Equals on one viewer and Does Not Equal on another, setting CalendarEditor values
		/// directly.
		/// </summary>
		[Test]
		public void DateEqualAndDoesNotEqualFilterWithCalendarDisplayType()
		{
			string pageName = "EqualAndDoesNotEqualFilterWithCalendarDisplayType";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("e4a9120d-466e-4187-8f4a-94db56bc22bf");
				reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				// Waits on the part itself, whereas the first and fifth tests wait on the inner
				// viewer.
				reportViewer.WaitUntilSpinnerGone();

				ReportViewerPart reportViewer1 = homePage.GetComponentByID<ReportViewerPart>("c9818f39-3da0-4bc7-9da5-46e55c47a265");
				reportViewer1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportViewer1.WaitUntilSpinnerGone();
				try
				{
					// The Equals viewer starts empty because its initial value matches no row.
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasNoDataWithWait(5),
						"Fail :RVSP: 'No Data to Display' message has to be shown on first time report loading as the set datepicker filter value there is no record present.");

					GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
					CalendarEditor dobEquals = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Equals - Value");
					// Assigning Value sets the calendar's date without opening the popup.
					dobEquals.Value = new DateTime(1992, 1, 1);
					filterLayer.Apply();
					// Two rows match the date exactly.
					reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Mira", "Arun" },
						"First Name Column values are not matching when runtime filter set to : " + "DateOfBirthEquals"
						+ " set to : 1/1/1992", 5, false);

					// The Does Not Equal viewer starts with all five rows.
					string[] firstNameColumn = new string[] { "Mira", "Samir", "Arun", "Anil", "Arun" };
					reportViewer1.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstNameColumn,
						"Fail : First Name Column values are not matching on first time report loading as according to set datepicker filter(i.e; "
						+ "DateOfBirthDoesNotEqual" + ") value there is no record present.", 5, false);

					filterLayer = reportViewer1.ReportViewer.ReportHeader.ClickOnGridFilter();
					CalendarEditor dobEqualsNot = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Does Not Equal - Value");
					dobEqualsNot.Value = new DateTime(1992, 1, 1);
					filterLayer.Apply();
					// These three names plus the two from Equals give back the five-name list,
					// with one of the repeated first names in each result.
					reportViewer1.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Samir", "Arun", "Anil" },
						"First Name Column values are not matching when runtime filter set to : " + "DateOfBirthDoesNotEquals"
						+ " set to : 1/1/1992", 5, false);
				}
				finally
				{
					reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewer1.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}, null, false);
		}

		/// <summary>
		/// Tests Greater Than on one viewer and Greater Than Or Equal To on another, using
		/// CalendarEditor values.
		/// </summary>
		[Test]
		public void GreaterThanDateAndGreaterThanOrEqualToDateFilterWithCalendarDisplayType()
		{
			string pageName = "GreaterThanAndGreaterThanOrEqualToFilterWithCalendarDisplayType";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("5226a5f6-449b-4aba-9d8f-76ebd502d0cb");
				reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				ReportViewerPart reportViewer1 = homePage.GetComponentByID<ReportViewerPart>("a6294df2-0c56-4f76-91e2-f51fa8a0104e");
				reportViewer1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				try
				{
					// Both viewers in this test start with no data before any filter is applied.
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasNoDataWithWait(5),
						"Fail :RVSP: 'No Data to Display' message has to be shown on first time report loading as according to the set datepicker filter value there is no record present.");

					GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
					// The two literals join to "Date of Birth Greater Than - Value".
					CalendarEditor dobGreaterThan = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Greater Than"
						+ " - Value");
					dobGreaterThan.Value = new DateTime(1987, 3, 17);
					filterLayer.Apply();
					// Four rows pass, including both rows that share a first name.
					reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Mira", "Samir", "Arun", "Arun" },
						"First Name Column values are not matching when runtime filter set to : " + "DateOfBirthGreaterThan"
						+ " set to : 17/3/1987", 5, false);

					// Checked only after the first viewer's assertions, so by then its first load
					// has had that long to finish.
					FrameworkUnitTestAssertion.Assert(reportViewer1.ReportViewer.GridView.HasNoDataWithWait(5),
						"Fail :RVSP: 'No Data to Display' message has to be shown on first time report loading as according to the set datepicker filter value there is no record present.");

					filterLayer = reportViewer1.ReportViewer.ReportHeader.ClickOnGridFilter();
					CalendarEditor dobGreaterThanOrEqualTo = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Greater Than Or Equal To"
						+ " - Value");
					// The inclusive boundary here is later than the strict one above.
					dobGreaterThanOrEqualTo.Value = new DateTime(1995, 11, 11);
					filterLayer.Apply();
					// Only two rows are on or after that date.
					reportViewer1.ReportViewer.GridView.AssertColumnValues("First Name", 0,
						new string[] { "Samir", "Arun" },
						"First Name Column values are not matching when runtime filter set to : "
						+ "DateOfBirthGreaterThanOrEqualTo" + " set to : 11/11/1995", 5, false);
				}
				finally
				{
					// Reset of both viewers, also run when an assertion throws.
					reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewer1.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}, null, false);
		}

		/// <summary>
		/// Tests the Between Day filter, which takes a start and an end date on a single viewer.
		/// </summary>
		[Test]
		public void BetweenDayFilterWithCalendarDisplayType()
		{
			string pageName = "BetweenDayFilterPage";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("bf980217-4574-45df-8e5f-c412f7e2acf9");
				reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportViewer.ReportViewer.WaitUntilSpinnerGone();
				try
				{
					// The viewer starts with no data before the range is set.
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasNoDataWithWait(5),
						"Fail :RVSP: 'No Data to Display' message has to be shown on first time report loading as according to the set datepicker filter value there is no record present.");

					GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
					// The label is passed with two spaces before "Date", in both the start and end
					// labels.
					CalendarEditor dobBetweenDayStart = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Between Day"
						+ " - Start  Date");
					dobBetweenDayStart.Value = new DateTime(1987, 3, 17);
					CalendarEditor dobBetweenDayEnd = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Between Day"
						+ " - End  Date");
					// The end editor is hovered before its value is set; the start editor is set
					// without a hover.
					dobBetweenDayEnd.HoverOnEditor();
					dobBetweenDayEnd.Value = new DateTime(1995, 11, 11);

					// A single Apply sends both bounds together.
					filterLayer.Apply();
					// Four rows fall inside the range.
					reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Mira", "Samir", "Anil", "Arun" },
						"First Name Column values are not matching when runtime filter set to : "
						+ "DateOfBirthBetweenStartDate" + " set to : 17/3/1987 and "
						+ "DateOfBirthBetweenEndDate" + " set to : 11/11/1995"
						, 5, false);
				}
				finally
				{
					// Only one viewer exists here, so only one reset.
					reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}, null, false);
		}

		/// <summary>
		/// Repeats the Less Than and Less Than Or Equal To checks of the DateEditor test using
		/// CalendarEditor values, with the same boundaries and the same expected lists.
		/// </summary>
		[Test]
		public void LessThanDateAndLessThanOrEqualToDateFilterWithCalendarDisplayType()
		{
			string pageName = "LessThanAndLessThanOrEqualToFilterWithCalendarDisplayType";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("2fba9180-d7dd-4ccb-9b13-1d8f609f8c7a");
				reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				ReportViewerPart reportViewer1 = homePage.GetComponentByID<ReportViewerPart>("9a569046-dd74-44b9-a344-0fdc5b32cf30");
				reportViewer1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				try
				{
					// Both viewers again show these five rows first.
					string[] firstNameColumn = new string[] { "Mira", "Samir", "Arun", "Anil", "Arun" };
					reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstNameColumn,
						"Fail : First Name Column values are not matching on first time report loading as according to set datepicker filter(i.e; "
						+ "DateOfBirthLessThan"
						+ ") value there is no record present.", 5, false);

					GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();

					CalendarEditor dobLessThan = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Less Than"
						+ " - Value");
					// Same strict boundary as the DateEditor version, so the same three rows
					// remain.
					dobLessThan.Value = new DateTime(1995, 1, 1);
					filterLayer.Apply();
					reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Mira", "Anil", "Arun" },
						"First Name Column values are not matching when runtime filter set to : " + "DateOfBirthLessThan"
						+ " set to : 1/1/1995", 5, false);

					reportViewer1.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstNameColumn,
						"Fail : First Name Column values are not matching on first time report loading as according to set datepicker filter(i.e; "
						+ "DateOfBirthLessThanOrEqualTo" + ") value there is no record present.", 5, false);

					// Switches to the second viewer's filter layer.
					filterLayer = reportViewer1.ReportViewer.ReportHeader.ClickOnGridFilter();
					CalendarEditor dobLessThanOrEqualTo = filterLayer.PropertyGrid.GetEditorByDataLabel<CalendarEditor>("Date of Birth Less Than Or Equal To"
						+ " - Value");
					// Inclusive boundary, so four rows are expected.
					dobLessThanOrEqualTo.Value = new DateTime(1995, 11, 11);
					filterLayer.Apply();
					reportViewer1.ReportViewer.GridView.AssertColumnValues("First Name", 0,
						new string[] { "Mira", "Samir", "Anil", "Arun" },
						"First Name Column values are not matching when runtime filter set to : " + "DateOfBirthLessThanOrEqualTo"
						+ " set to : 11/11/1995", 5, false);
				}
				finally
				{
					// Reset of both viewers in finally.
					reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					reportViewer1.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}, null, false);
		}
	}
}
