/*
 * Drives a browser dashboard page through WebTestRunner and checks that values submitted from a
 * flow form reach report viewers and change the rows they show. The first test loads a page with
 * eight report viewers and one flow form and switches every viewer to grid view. It then submits
 * four last-name values in turn: a name matching two rows, a name matching none, an empty value
 * and a name matching one row. After each submit it asserts that all eight viewers show the same
 * Last Name column. The second test uses one checked viewer and a flow form whose radio list is
 * set to the type of the input filled in each phase (string, integer, boolean or date), and resets
 * the grid filter between phases. Each phase depends on this order: set the input, click, wait for
 * the spinner, assert, then reset or look the controls up again.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer;


[TestFixture]
public partial class ReportViewerTest : BaseUnitTest
{	
	/// <summary>
	/// Four submit phases run against one shared page. The expected arrays assume each submit
	/// replaces the previous last-name value rather than adding to it: after 'Julian' empties every
	/// grid, 'Brooks' still yields one row. The phases can't be reordered without changing those
	/// arrays.
	/// </summary>
	[Test]
	public void MultipleReportUpdateUsingSetDashBoardReportParameterTest()
	{
		// Every page object in this test is built from the driver that WebTestRunner passes to
		// this callback.
		WebTestRunner.RunTest(driver => 
		{
			// The other test in this class passes the same first argument but a different page
			// name and looks up different component IDs.
			HomePage homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "PageForSetDashboardReportParametersTesting");

			// No timeout is passed here, unlike the five-second wait in the second test. The
			// component lookups below start only after this wait returns.
			homePage.WaitForPortalSpinner();

			// Each viewer is found by its own component ID. The eight blocks that follow differ
			// only in the ID and the ordinal in the failure message.
			ReportViewerPart firstReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("701eca54-2d7e-45e7-a407-8c20e2c26d61");
			// Grid mode is set before IsViewLoaded and any AssertColumnValues call, because both
			// read GridView.
			firstReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			// Loading is checked right after the mode change, so a viewer that fails to render is
			// reported by its ordinal before any data comparison.
			FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: First report viewer is not loaded with default grid view.");

			ReportViewerPart secondReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("d9999c41-4e52-41b0-9afe-649d8d4c9d06");
			secondReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(secondReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Second report viewer is not loaded with default grid view.");

			ReportViewerPart thirdReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("5bb15fc4-501a-415b-9db2-f3766056fe63");
			thirdReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(thirdReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Third report viewer is not loaded with default grid view.");

			ReportViewerPart fourthReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("7438cf20-126e-4304-8928-db3e3a38a929");
			fourthReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(fourthReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Fourth report viewer is not loaded with default grid view.");

			ReportViewerPart fifthReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("d86997bc-2e62-4283-baf4-3bef2376e7fc");
			fifthReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(fifthReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Fifth report viewer is not loaded with default grid view.");

			ReportViewerPart sixthReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("7745479d-cb9e-4d93-8cec-d71ebc0e8372");
			sixthReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(sixthReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Sixth report viewer is not loaded with default grid view.");

			ReportViewerPart seventhReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("ba8187ab-b0d0-4a4d-a5dd-4d83a325821e");
			seventhReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(seventhReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Seventh report viewer is not loaded with default grid view.");

			ReportViewerPart eigthReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("4cc51e61-89ce-40c0-aefe-6a54eec5cd77");
			eigthReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			FrameworkUnitTestAssertion.Assert(eigthReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Eight report viewer is not loaded with default grid view.");

			// The flow form is looked up on the page, but its textbox and button are looked up
			// inside the form rather than on the page.
			FlowRunSilverPart flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("85c6183e-d071-420a-9c35-cf1eccac6b67");

			// This textbox supplies the last-name value. The same ID is looked up again before
			// each later phase.
			SilverTextBox lastNameTextBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("3782a148-650f-4d58-b5f6-7b349938a2af");
			SilverButton submitButton = flowRunSilverPart.GetComponentByID<SilverButton>("45323c94-2e2a-4b16-9474-c7cf980db343");

			// The textbox must be loaded before its text is read or set in any phase.
			FrameworkUnitTestAssertion.Assert(lastNameTextBox.IsLoaded, "Fail: Textbox is not loaded on form under flow run silver part.");
			// The textbox must start empty. An empty value goes with all five rows below, the same
			// set the later empty submit is expected to bring back.
			lastNameTextBox.AssertUntilTextMatch("","Fail: on page load, textbox does not have expected value.");

			// Five names with 'Hayes' twice. The 'Hayes' phase later expects exactly those two
			// entries.
			string[] expectedLastnames = { "Nolan", "Brooks", "Keller" , "Hayes", "Hayes" };
			// Arguments are the column name, the number paired with that column, the expected
			// values, the message, then 5 and false. The paired number is 1 for Last Name here,
			// and 0 for First Name and 4 for Age in the other test. All eight calls pass the same
			// values, so every viewer is held to one result.
			firstReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of firstReportViewerPart on load.",5,false);
			secondReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of secondReportViewerPart on load.", 5, false);
			thirdReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of thirdReportViewerPart on load.", 5, false);
			fourthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fourthReportViewerPart on load.",5,false);
			fifthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fifthReportViewerPart on load.",5,false);
			sixthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of sixthReportViewerPart on load.",5,false);
			seventhReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of seventhReportViewerPart on load.",5,false);
			eigthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of eigthReportViewerPart on load.",5,false);
			
			/********************recalling report with multiple parameter (SetDashboardParameter) after submitting parameter in textbox of flowRunSilverPart **************************/
			lastNameTextBox.Text = "Hayes"; //setting value for lastnametextbox
			// The text is assigned before the click so the submit carries 'Hayes'; swapping the
			// two lines would submit the previous empty value.
			submitButton.Click(); // clicking on submit button which will call SetDashBoardParameters

			//asserted last name as Hayes in all the report
			firstReportViewerPart.WaitUntilSpinnerGone();
			//expected last names after setting last name as hayes
			expectedLastnames = new string[] { "Hayes", "Hayes" , };
			// The expected array drops from the five initial names to the two 'Hayes' entries.
			// Only the first viewer's spinner is awaited, so the other seven are read without a
			// spinner wait of their own.
			firstReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of firstReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);
			secondReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of secondReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);
			thirdReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of thirdReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);
			fourthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fourthReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);
			fifthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fifthReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);
			sixthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of sixthReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);
			seventhReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of seventhReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);
			eigthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of eigthReportViewerPart after entering text as 'Hayes' in textbox of flowRunSilverPart.",5,false);

			/********************recalling report with multiple parameter (SetDashboardParameter) after submitting invalid parameter in textbox of flowRunSilverPart **************************/
			lastNameTextBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("3782a148-650f-4d58-b5f6-7b349938a2af");
			// Both controls are looked up again by the same IDs and the textbox's loaded state is
			// re-checked, so this phase uses handles obtained after the previous submit.
			submitButton = flowRunSilverPart.GetComponentByID<SilverButton>("45323c94-2e2a-4b16-9474-c7cf980db343");
			FrameworkUnitTestAssertion.Assert(lastNameTextBox.IsLoaded, "Fail: Textbox is not loaded on form under flow run silver part.");
			// The expected result here is no rows in any viewer, so each grid is checked for its
			// no-data state rather than for column values.
			lastNameTextBox.Text = "Julian"; //setting invalid last name in last name textbox
			submitButton.Click(); // clicking on submit button which will call SetDashBoardParameters

			// As in the 'Hayes' phase, only the first viewer's spinner is awaited. The other
			// viewers are checked with HasNoDataWithWait, each passing the same 5 as its wait
			// argument.
			firstReportViewerPart.WaitUntilSpinnerGone();

			// asserting that the firstReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on firstReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart." );

			// asserting that the secondReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(secondReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on secondReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart.");

			// asserting that the thirdReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(thirdReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on thirdReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart.");

			// asserting that the fourthReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(fourthReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on fourthReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart.");

			// asserting that the fifthReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(fifthReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on fifthReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart.");

			// asserting that the sixthReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(sixthReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on sixthReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart.");

			// asserting that the seventhReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(seventhReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on seventhReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart.");

			// asserting that the eigthReportViewerPart is displaying 'No Data To Display' because of invalid value in last name text box
			FrameworkUnitTestAssertion.Assert(eigthReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
				"Fail: 'No Data To Display' message is not displayed on eigthReportViewerPart, after entering invalid text as 'Julian' in textbox of flowRunSilverPart.");

			/********************recalling report with multiple parameter (SetDashboardParameter) after submitting empty parameter in textbox of flowRunSilverPart **************************/
			lastNameTextBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("3782a148-650f-4d58-b5f6-7b349938a2af");
			// Third phase: fresh handles again, this time to submit an empty value.
			submitButton = flowRunSilverPart.GetComponentByID<SilverButton>("45323c94-2e2a-4b16-9474-c7cf980db343");
			FrameworkUnitTestAssertion.Assert(lastNameTextBox.IsLoaded, "Fail: Textbox is not loaded on form under flow run silver part.");
			lastNameTextBox.Text = ""; //setting last name textbox as empty
			// The empty string is set before the click, so the submit carries no last name.
			submitButton.Click(); // clicking on submit button which will call SetDashBoardParameters

			// After the empty submit, the expected rows are the same as at page load.
			firstReportViewerPart.WaitUntilSpinnerGone();
			//asserting the data in firstReportViewerPart as setting last names to empty shows all data
			expectedLastnames = new string[] { "Nolan", "Brooks", "Keller" , "Hayes", "Hayes" };
			// This repeats the page-load check, so a viewer still showing the previous no-data
			// result fails here.
			firstReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of reportViewerPart, after submitting empty value of flowRunSilverPart' textbox.",5,false);
			secondReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of secondReportViewerPart on load, after submitting empty value of flowRunSilverPart' textbox.",5,false);
			thirdReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of thirdReportViewerPart on load, after submitting empty value of flowRunSilverPart' textbox.",5,false);
			fourthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fourthReportViewerPart on load, after submitting empty value of flowRunSilverPart' textbox.",5,false);
			fifthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fifthReportViewerPart on load, after submitting empty value of flowRunSilverPart' textbox.",5,false);
			sixthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of sixthReportViewerPart on load, after submitting empty value of flowRunSilverPart' textbox.",5,false);
			seventhReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of seventhReportViewerPart on load, after submitting empty value of flowRunSilverPart' textbox.",5,false);
			eigthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of eigthReportViewerPart on load, after submitting empty value of flowRunSilverPart' textbox.",5,false);

			/********************recalling report with multiple parameter (SetDashboardParameter) after submitting single valid data in textbox of flowRunSilverPart **************************/
			lastNameTextBox = flowRunSilverPart.GetComponentByID<SilverTextBox>("3782a148-650f-4d58-b5f6-7b349938a2af");
			// Fourth phase: the button and textbox are looked up again before a single valid name
			// is typed.
			submitButton = flowRunSilverPart.GetComponentByID<SilverButton>("45323c94-2e2a-4b16-9474-c7cf980db343");
			FrameworkUnitTestAssertion.Assert(lastNameTextBox.IsLoaded, "Fail: Textbox is not loaded on form under flow run silver part.");
			// 'Brooks' occurs once among the five initial names.
			lastNameTextBox.Text = "Brooks"; //setting valid single data in lastname textbox
			submitButton.Click(); // clicking on submit button which will call SetDashBoardParameters

			// The first viewer's spinner is the only wait before the eight checks, as in the
			// earlier phases.
			firstReportViewerPart.WaitUntilSpinnerGone();
			// setting expected data after calling report with lastname textbox value as brooks
			expectedLastnames = new string[] {"Brooks"};
			// Of the initial five names only one is 'Brooks', so each viewer is expected to list
			// that single value.
			firstReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of firstReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
			secondReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of secondReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
			thirdReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of thirdReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
			fourthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fourthReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
			fifthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of fifthReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
			sixthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of sixthReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
			seventhReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of seventhReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
			// This is the last check of the test. The textbox is not cleared afterwards and still
			// holds 'Brooks' when the callback returns.
			eigthReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 1, expectedLastnames, "Fail: Not getting expected value inside 'Last Name' column of eigthReportViewerPart after entering text as 'Brooks' in textbox of flowRunSilverPart.",5,false);
		});
	}	

	/// <summary>
	/// Uses a different page with one checked viewer, a second viewer whose filters are only reset,
	/// and a flow form. Each data-type phase sets one input, selects the matching radio item,
	/// clicks the filter button, checks the rows and resets the grid filter.
	/// </summary>
	[Test]
	public void ReportDashboardParametersWithBasicDataTypes()
	{
		WebTestRunner.RunTest(driver =>
		{
			// This call uses the same first argument as the first test but a different page name.
			HomePage homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "PageToTestDashboardParameters");

			// The portal spinner wait here takes an explicit five-second timeout.
			homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
			// This is the viewer whose rows are checked in every phase. It is put in grid mode
			// before anything reads its grid.
			ReportViewerPart dashboardParamaterTestReportViewer = homePage.GetComponentByID<ReportViewerPart>("a7c9332a-3d22-428b-b635-5968eb2bb91d");
			dashboardParamaterTestReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

			// The second viewer is only switched to grid mode and has its run-time filters reset.
			// No rows are asserted on it.
			ReportViewerPart dashboardParameterResetReportViewer = homePage.GetComponentByID<ReportViewerPart>("2b9c4759-2e83-45a2-9ae7-37a426a11a91");

			// The test viewer's spinner is awaited before the second viewer changes mode and
			// before either filter menu is opened.
			dashboardParamaterTestReportViewer.ReportViewer.WaitUntilSpinnerGone();
			dashboardParameterResetReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
			// Run-time filters are reset on both viewers, so the baseline rows don't depend on
			// filters already set on the page.
			dashboardParamaterTestReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().ResetRunTimeFilters();
			dashboardParameterResetReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().ResetRunTimeFilters();
			// The spinner is awaited again after both resets and before the baseline rows are
			// read.
			dashboardParamaterTestReportViewer.WaitUntilSpinnerGone();

			// The flow form holds one input per data type plus the shared filter button and radio
			// list.
			FlowRunSilverPart flowRunParameterDashboard = homePage.GetComponentByID<FlowRunSilverPart>("96289492-a49a-412e-8a5e-8dd46b8e6d66");

			// asserting the initial values in the report again after clicking on reset parameters button ( after reset all the parameters should have empty value)
			dashboardParamaterTestReportViewer.ReportViewer.GridView.AssertColumnValues("Last Name",1,new[] { "Nolan", "Brooks", "Hayes"}, 
				"Fail: Not getting expected Initial values inside 'Last Name' column of report viewer");

			// The filter button and radio list keep the same IDs in every phase; only the input
			// control changes per data type.
			SilverButton filterButton = flowRunParameterDashboard.GetComponentByID<SilverButton>("0ca4c28f-4ac5-4340-9d44-55785306c08f");
			SilverTextBox stringFilterTextBox = flowRunParameterDashboard.GetComponentByID<SilverTextBox>("97013b64-5778-46b9-9f95-5bc7e12ebcf0");
			FrameworkUnitTestAssertion.Assert(stringFilterTextBox.IsLoaded, "Fail: stringFilterTextBox is not loaded on form under flow run silver part.");
			// String phase: 'Nolan' is typed, then the radio list is set to 'String'. Both must be
			// set before the click.
			stringFilterTextBox.Text = "Nolan";
			SilverRadioButtonList dashboardParamRadioButtonList = flowRunParameterDashboard.GetComponentByID<SilverRadioButtonList>("2ed44f54-4641-4b0e-831d-e34d96fe4a9e");
			dashboardParamRadioButtonList.SelectedItem = "String";
			// The click sends the form values. The viewer's spinner wait follows before its grid
			// is read.
			filterButton.Click();
			dashboardParamaterTestReportViewer.ReportViewer.WaitUntilSpinnerGone();
			// Of the three baseline last names (Nolan, Brooks, Hayes), only Nolan is expected to
			// remain.
			dashboardParamaterTestReportViewer.ReportViewer.GridView.AssertColumnValues("Last Name", 1, new[] { "Nolan"}, 
				"Fail: Not getting expected values inside 'Last Name' column of report viewer, when filtered by setting dashboard parameter ['(String)Last Name Contains:] to 'Nolan'");
			// This phase ends with ClickOnGridFilter().Reset(), a different call from the
			// ResetRunTimeFilters() used during setup.
			dashboardParamaterTestReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

			homePage.WaitUntilSpinnerGone(); //have to wait for spinner as clicking on the filter button triggers the GetData for refreshing report viewer
			// The viewer is looked up again and put back into grid mode after the refresh, before
			// the next phase reads it.
			dashboardParamaterTestReportViewer = homePage.GetComponentByID<ReportViewerPart>("a7c9332a-3d22-428b-b635-5968eb2bb91d");
			dashboardParamaterTestReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;


			// Integer phase: the number box is set through ValueAsInt, and the button and radio
			// list are looked up again by the same IDs.
			SilverNumberBox integerFilterNumberBox = flowRunParameterDashboard.GetComponentByID<SilverNumberBox>("1dfdc407-5301-4919-b07f-cd2da1aabc49");
			filterButton = flowRunParameterDashboard.GetComponentByID<SilverButton>("0ca4c28f-4ac5-4340-9d44-55785306c08f");
			dashboardParamRadioButtonList = flowRunParameterDashboard.GetComponentByID<SilverRadioButtonList>("2ed44f54-4641-4b0e-831d-e34d96fe4a9e");
			FrameworkUnitTestAssertion.Assert(integerFilterNumberBox.IsLoaded, "Fail: integerFilterNumberBox is not loaded on form under flow run silver part.");
			// 23 is the threshold entered, and the radio list is then set to 'Integer'.
			integerFilterNumberBox.ValueAsInt = 23;
			dashboardParamRadioButtonList.SelectedItem = "Integer";
			filterButton.Click();
			dashboardParamaterTestReportViewer.ReportViewer.WaitUntilSpinnerGone();
			// The Age column is read with 4 as its paired number. The expected values are 25 and
			// 27, both above the 23 entered.
			dashboardParamaterTestReportViewer.ReportViewer.GridView.AssertColumnValues("Age",4, new[] {"25", "27"},
				"Fail: Not getting expected values inside 'Age' column of report viewer, when filtered by setting dashboard parameter [(Integer)Age Greater Than: ] to 23");
			// The grid filter is reset before the page spinner wait and viewer lookup that follow.
			dashboardParamaterTestReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

			homePage.WaitUntilSpinnerGone(); //have to wait for spinner as clicking on the filter button triggers the GetData for refreshing report viewer
			// Same re-lookup and grid-mode step as after the string phase.
			dashboardParamaterTestReportViewer = homePage.GetComponentByID<ReportViewerPart>("a7c9332a-3d22-428b-b635-5968eb2bb91d");
			dashboardParamaterTestReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

			// Boolean phase: the checkbox is looked up on the flow form, with the button and radio
			// list fetched again.
			SilverCheckBox booleanFilterCheckbox = flowRunParameterDashboard.GetComponentByID<SilverCheckBox>("5078db8b-f684-43f7-a639-60ba29f1f92e");
			filterButton = flowRunParameterDashboard.GetComponentByID<SilverButton>("0ca4c28f-4ac5-4340-9d44-55785306c08f");
			dashboardParamRadioButtonList = flowRunParameterDashboard.GetComponentByID<SilverRadioButtonList>("2ed44f54-4641-4b0e-831d-e34d96fe4a9e");
			FrameworkUnitTestAssertion.Assert(booleanFilterCheckbox.IsLoaded, "Fail: booleanFilterCheckbox is not loaded on form under flow run silver part.");
			// The checkbox is set to true, then the radio list to 'Boolean', before the click.
			booleanFilterCheckbox.SetCheckBoxValue(true);
			dashboardParamRadioButtonList.SelectedItem = "Boolean";
			filterButton.Click();
			dashboardParamaterTestReportViewer.ReportViewer.WaitUntilSpinnerGone();
			// Rows are identified here by First Name, with 0 as its paired number. Two rows are
			// expected: Julian and Tobias.
			dashboardParamaterTestReportViewer.ReportViewer.GridView.AssertColumnValues("First Name",0, new[] { "Julian", "Tobias" } , 
				"Fail: Not getting expected values inside 'Last Name' column of report viewer, when filtered by setting dashboard parameter [(Boolean)Is Married Equals: ] to 23");
			// No page spinner wait or viewer re-lookup follows this reset, so the date phase
			// reuses the viewer object from the boolean phase.
			dashboardParamaterTestReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

			// Date phase: the date picker is looked up on the flow form and its loaded state is
			// checked.
			SilverDatePicker dateFilterDatePicker = flowRunParameterDashboard.GetComponentByID<SilverDatePicker>("fd13f8cf-5270-48f7-a23a-684b10655df6");
			FrameworkUnitTestAssertion.Assert(dateFilterDatePicker.IsLoaded, "Fail: dateFilterDatePicker is not loaded on form under flow run silver part.");
			filterButton = flowRunParameterDashboard.GetComponentByID<SilverButton>("0ca4c28f-4ac5-4340-9d44-55785306c08f");
			dashboardParamRadioButtonList = flowRunParameterDashboard.GetComponentByID<SilverRadioButtonList>("2ed44f54-4641-4b0e-831d-e34d96fe4a9e");
			FrameworkUnitTestAssertion.Assert(dateFilterDatePicker.IsLoaded, "Fail: dateFilterDatePicker is not loaded on form under flow run silver part.");
			// The year, month, day constructor builds 1 January 1992 directly, so no
			// culture-dependent parsing is involved.
			DateTime filterDateField = new(1992, 1, 1);
			// The date is chosen through the calendar control rather than typed. The two flags are
			// passed as true and false.
			dateFilterDatePicker.DateControl.OpenCalendarAndSelectDate(filterDateField, true, false);
			// The radio item is set to 'Date' after the date is picked and before the click.
			dashboardParamRadioButtonList.SelectedItem = "Date";
			filterButton.Click();
			dashboardParamaterTestReportViewer.ReportViewer.WaitUntilSpinnerGone();
			// This assertion reads the same viewer whose spinner was awaited above, so it must
			// show the date-filtered rows at this point.
			dashboardParamaterTestReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Clara", "Julian" },
				"Fail: Not getting expected values inside 'Last Name' column of report viewer, when filtered by setting dashboard parameter [Date of Birth Equals] to 1/1/1992");
			// The grid filter is reset after the date check, as after every earlier phase.
			dashboardParamaterTestReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
		});
		
	}
}
