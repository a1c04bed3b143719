/*
 * Drives a browser through a multi-step flow of forms and checks how multi-select dropdowns
 * behave: preset selections, adding and removing items, search-to-add, values pushed in from other
 * controls, and selections carried from one form to the next. One test method runs inside a single
 * WebTestRunner session and shares one RunFlowPage across every form, so each step depends on the
 * page state the previous steps left behind. Components are found by fixed IDs after each page
 * load or submit, checked with IsLoaded, then exercised. The methods on SilverMultiSelectDropdown
 * do the browser work, and FrameworkUnitTestAssertion reports any mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
	[TestFixture]
	public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
	{
		/// <summary>
		/// The test is one long scenario rather than separate tests, because selections made on the
		/// first form are checked again as defaults on the second and fourth forms. Reordering or
		/// splitting the steps would break those later expectations.
		/// </summary>
		[Test]
		public void BasicPropertyTest()
		{
			// RunTest supplies the RemoteWebDriver to the delegate, and every page object below is
			// built on that one driver.
			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			 {
				 //First Form: to check multiselect control functionality.
				 RunFlowPage runPage = new RunFlowPage(driver, "ffafa09b-debc-11e9-9ebe-902b34b80ee3");
				 // The component lookups below run only after the portal spinner has cleared, so
				 // they see the rendered form rather than a loading page.
				 runPage.WaitForPortalSpinner();
				 SilverMultiSelectDropdown teamCSKAndBikesMultiSelectDropDown = runPage.GetComponentByID<SilverMultiSelectDropdown>("63890a1e-ecac-47d8-ab0f-e99679f0bebd");
				 SilverMultiSelectDropdown teamMIMultiSelectDropDown = runPage.GetComponentByID<SilverMultiSelectDropdown>("e5992de6-cbb3-47cf-8b14-cdcdc8186639");
				 SilverMultiSelectDropdown teamRCBAndBikesMultiSelectDropDown = runPage.GetComponentByID<SilverMultiSelectDropdown>("074985c0-9f2f-4c19-a249-ec25cc6719eb");
				 SilverMultiSelectDropdown bikesMultiSelectDropDown = runPage.GetComponentByID<SilverMultiSelectDropdown>("011dc713-78f5-4525-a6ac-98dbc006a8b1");
				 SilverMultiSelectDropdown sendSelectedValueToMITeamSelectDropDown = runPage.GetComponentByID<SilverMultiSelectDropdown>("176b97b7-f681-4cf3-86f4-6f4f286b8d4d");
				 SilverMultiSelectDropdown sendSelectedValueToBikes = runPage.GetComponentByID<SilverMultiSelectDropdown>("f04edb4e-0414-4e3d-848f-3087be81e55f");
				 SilverButton firstFormNavigateSecondFormButton = runPage.GetComponentByID<SilverButton>("51e6f2c4-f721-464c-8c2d-cfc2289750c1");
				 FrameworkUnitTestAssertion.Assert(teamCSKAndBikesMultiSelectDropDown.IsLoaded, "Fail: 1st Form: SilverMultiSelectDropdown as 'teamCSKAndBikesMultiSelectDropdown' control not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsLoaded, "Fail: 1st Form: SilverMultiSelectDropdown control as 'teamMIMultiSelectDropdown' not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsLoaded, "Fail: 1st Form: SilverMultiSelectDropdown control as 'teamRCBAndBikesMultiSelectDropdown' not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(bikesMultiSelectDropDown.IsLoaded, "Fail: 1st Form: SilverMultiSelectDropdown control as 'bikes' not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(sendSelectedValueToMITeamSelectDropDown.IsLoaded, "Fail: 1st Form: SilverMultiSelectDropdown control as 'sendSelectedValueToMITeam' not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(sendSelectedValueToBikes.IsLoaded, "Fail: 1st Form: SilverMultiSelectDropdown control as 'sendSelectedValueToBikes' not loaded on the form");

				 // This dropdown starts with two items already selected from its data source,
				 // before any user action. The TimeSpan gives the count check up to 10 seconds to
				 // match.
				 teamCSKAndBikesMultiSelectDropDown.AssertSelectedItemCount(2, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamCSKAndBikesMultiSelectDropDown.IsItemsSelected("Dhoni", "FZ"), "Fail: Multiselect drop down selected items does not matched that coming frm dataname");
				 // Click opens the dropdown. The list that IsInList then checks is expected to
				 // hold five options, none of them the two that are already selected.
				 teamCSKAndBikesMultiSelectDropDown.Click();
				 FrameworkUnitTestAssertion.Assert(teamCSKAndBikesMultiSelectDropDown.IsInList("Raina", "Faf", "Watson", "Yamaha", "Yuvi"), "Fail: After click on drop down arrow, items in list does not matched");
				 // Selecting one item from the list raises the selection from two items to three.
				 teamCSKAndBikesMultiSelectDropDown.SelectItems("Raina");
				 FrameworkUnitTestAssertion.Assert(teamCSKAndBikesMultiSelectDropDown.IsItemsSelected("Dhoni", "FZ", "Raina"), "Fail: Multiselect drop down selected items does not matched that coming frm dataname");
				 // SearchText is expected to add the typed item to the selection, taking it from
				 // three items to four. This is a second way to add items besides SelectItems.
				 teamCSKAndBikesMultiSelectDropDown.SearchText("Faf");
				 FrameworkUnitTestAssertion.Assert(teamCSKAndBikesMultiSelectDropDown.IsItemsSelected("Dhoni", "FZ", "Raina", "Faf"), "Fail: Multiselect drop down selected items does not matched that coming frm dataname");

				 teamMIMultiSelectDropDown.Click();
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsInList("Yuvi", "Rohit", "Hardik", "Bumrah"), "Fail: After click on drop down arrow, items in list does not matched");
				 teamMIMultiSelectDropDown.SelectItems("Rohit");
				 teamMIMultiSelectDropDown.AssertSelectedItemCount(1, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsItemsSelected("Rohit"), "Fail: Multiselect drop down Selected items does not matched");
				 teamMIMultiSelectDropDown.Click();
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsInList("Yuvi", "Hardik", "Bumrah"), "Fail: After click on drop down arrow, items in list does not matched");
				 teamMIMultiSelectDropDown.SelectItems("Hardik");
				 teamMIMultiSelectDropDown.AssertSelectedItemCount(2, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsItemsSelected("Rohit", "Hardik"), "Fail: Selected items does not matched");

				 // sendSelectedValueToMITeamSelectDropDown feeds teamMIMultiSelectDropDown. After
				 // one item is picked in the source, the target is expected to hold exactly that
				 // one item. Its earlier two selections are replaced, not merged.
				 sendSelectedValueToMITeamSelectDropDown.SelectItems("Raina");
				 sendSelectedValueToMITeamSelectDropDown.AssertSelectedItemCount(1, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(sendSelectedValueToMITeamSelectDropDown.IsItemsSelected("Raina"), "Fail: Multiselect drop down Selected items does not matched");
				 // The value reaching the target was never one of its own four options, so the
				 // test expects the target to accept outside values.
				 teamMIMultiSelectDropDown.AssertSelectedItemCount(1, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsItemsSelected("Raina"), "Fail: Multiselect drop down selected items does not matched");
				 // Clearing the source must also clear the target, giving zero items in both. This
				 // confirms the link carries removals as well as additions.
				 sendSelectedValueToMITeamSelectDropDown.RemoveItems("Raina");
				 sendSelectedValueToMITeamSelectDropDown.AssertSelectedItemCount(0, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 teamMIMultiSelectDropDown.AssertSelectedItemCount(0, "Selected item count does not match after selecting item from the drop down list. ", TimeSpan.FromSeconds(10));
				 // Picking four items in the source replaces the target's selection with those
				 // four. The target's open list then shows only the two of its own options that
				 // are still unselected.
				 sendSelectedValueToMITeamSelectDropDown.SelectItems("Yuvi", "Rohit", "Dhoni", "Raina");
				 teamMIMultiSelectDropDown.AssertSelectedItemCount(4, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsItemsSelected("Yuvi", "Rohit", "Dhoni", "Raina"), "Fail: Multiselect drop down selected items does not matched");
				 teamMIMultiSelectDropDown.Click();
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsInList("Hardik", "Bumrah"), "Fail: After click on drop down arrow, items in list does not matched");
				 // SearchText adds a fifth item on top of the four values that came from the
				 // source.
				 teamMIMultiSelectDropDown.SearchText("Bumrah");
				 FrameworkUnitTestAssertion.Assert(teamMIMultiSelectDropDown.IsItemsSelected("Yuvi", "Rohit", "Dhoni", "Raina", "Bumrah"), "Fail: Multiselect drop down selected items does not matched");

				 // Same source-to-target pattern, this time from sendSelectedValueToBikes into
				 // bikesMultiSelectDropDown. One item flows across, it is removed again, then four
				 // items flow across and a fifth is added by search.
				 sendSelectedValueToBikes.Click();
				 sendSelectedValueToBikes.SelectItems("Raina");
				 sendSelectedValueToBikes.AssertSelectedItemCount(1, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(sendSelectedValueToBikes.IsItemsSelected("Raina"), "Fail: Multiselect drop down Selected items does not matched");
				 bikesMultiSelectDropDown.AssertSelectedItemCount(1, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(bikesMultiSelectDropDown.IsItemsSelected("Raina"), "Fail: Multiselect drop down selected items does not matched");
				 sendSelectedValueToBikes.RemoveItems("Raina");
				 sendSelectedValueToBikes.AssertSelectedItemCount(0, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 bikesMultiSelectDropDown.AssertSelectedItemCount(0, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 // As with the other target, the values that arrive include items from outside the
				 // target's own option list, and the count check expects all four to be kept.
				 sendSelectedValueToBikes.SelectItems("Yamaha", "Ducati", "Dhoni", "Raina");
				 bikesMultiSelectDropDown.AssertSelectedItemCount(4, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(bikesMultiSelectDropDown.IsItemsSelected("Yamaha", "Ducati", "Dhoni", "Raina"), "Fail: Multiselect drop down selected items does not matched");
				 bikesMultiSelectDropDown.Click();
				 // With four items selected, the open list is expected to show just the two
				 // remaining own options.
				 FrameworkUnitTestAssertion.Assert(bikesMultiSelectDropDown.IsInList("Honda", "Kawasaki"), "Fail: After click on drop down arrow, items in list does not matched");
				 bikesMultiSelectDropDown.SearchText("Kawasaki");
				 FrameworkUnitTestAssertion.Assert(bikesMultiSelectDropDown.IsItemsSelected("Yamaha", "Ducati", "Dhoni", "Raina", "Kawasaki"), "Fail: Multiselect drop down selected items does not matched");

				 // This dropdown starts with two selections from its data. The open list shows
				 // three other options.
				 teamRCBAndBikesMultiSelectDropDown.AssertSelectedItemCount(2, "Selected item count does not matched that coming via data name.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsItemsSelected("Yamaha", "Bajaj"), "Fail: Selected items does not matched that coming via data name");
				 teamRCBAndBikesMultiSelectDropDown.Click();
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsInList("Ducati", "Honda", "Kawasaki"), "Fail: After click on drop down arrow, items in list does not matched");
				 teamRCBAndBikesMultiSelectDropDown.Click();
				 // After both preset items are removed, the open list is expected to grow from
				 // three options to four. Only one of the two removed values comes back into the
				 // list, so the other was not one of this control's own options.
				 teamRCBAndBikesMultiSelectDropDown.RemoveItems("Yamaha", "Bajaj");
				 teamRCBAndBikesMultiSelectDropDown.Click();
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsInList("Ducati", "Honda", "Kawasaki", "Yamaha"), "Fail: After click on drop down arrow, items in list does not matched");

				 // Each selection shrinks the open list again: four options, then one is chosen
				 // leaving one selected, then three options, then a second is chosen leaving two
				 // selected.
				 teamRCBAndBikesMultiSelectDropDown.SelectItems("Honda");
				 teamRCBAndBikesMultiSelectDropDown.AssertSelectedItemCount(1, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsItemsSelected("Honda"), "Fail: Selected items does not matched");
				 teamRCBAndBikesMultiSelectDropDown.Click();
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsInList("Ducati", "Kawasaki", "Yamaha"), "Fail: After click on drop down arrow, items in list does not matched");
				 teamRCBAndBikesMultiSelectDropDown.SelectItems("Ducati");
				 teamRCBAndBikesMultiSelectDropDown.AssertSelectedItemCount(2, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsItemsSelected("Ducati", "Honda"), "Fail: Selected items does not matched");

				 teamRCBAndBikesMultiSelectDropDown.SearchText("Kawasaki");
				 teamRCBAndBikesMultiSelectDropDown.AssertSelectedItemCount(3, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsItemsSelected("Kawasaki", "Ducati", "Honda"), "Fail: Selected items does not matched");
				 teamRCBAndBikesMultiSelectDropDown.SearchText("Yamaha");
				 teamRCBAndBikesMultiSelectDropDown.AssertSelectedItemCount(4, "Selected item count does not match after selecting item from the drop down list.", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(teamRCBAndBikesMultiSelectDropDown.IsItemsSelected("Yamaha", "Kawasaki", "Ducati", "Honda"), "Fail: Selected items does not matched");

				 //Navigate to second form to check for multiselect default selected items.
				 firstFormNavigateSecondFormButton.Click();
				 // Component lookups wait for the submit to finish, so they resolve against the
				 // second form and not the first.
				 runPage.WaitForFormSubmit();


				 SilverMultiSelectDropdown firstMultiSelectDropDownList = runPage.GetComponentByID<SilverMultiSelectDropdown>("e23a3dd7-b1a5-4715-b59d-c52e5f6c9422");
				 SilverMultiSelectDropdown secondMultiSelectDropDownList = runPage.GetComponentByID<SilverMultiSelectDropdown>("b6f65f86-2349-45ec-bc0e-7a4e4a4f37c5");
				 SilverButton SecondformNavigateThirdFormButton = runPage.GetComponentByID<SilverButton>("84c98c88-f949-4d8a-a616-8ce0e992c39f");
				 FrameworkUnitTestAssertion.Assert(firstMultiSelectDropDownList.IsLoaded, "Fail: 2nd Form: SilverMultiSelectDropdown control as 'firstMultiSelectDropDownList' not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(secondMultiSelectDropDownList.IsLoaded, "Fail: 2nd Form: SilverMultiSelectDropdown control as 'secondMultiSelectDropDownList' not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(SecondformNavigateThirdFormButton.IsLoaded, "Fail: 2nd Form: SilverButton not loaded on the form");

				 // The second form's first dropdown is expected to open with the five items
				 // bikesMultiSelectDropDown ended with on the first form. Its open list holds a
				 // different option set from that control.
				 FrameworkUnitTestAssertion.Assert(firstMultiSelectDropDownList.IsItemsSelected("Yamaha", "Ducati", "Dhoni", "Raina", "Kawasaki"), "Fail: Selected items does not matched on next form");
				 firstMultiSelectDropDownList.Click();
				 FrameworkUnitTestAssertion.Assert(firstMultiSelectDropDownList.IsInList("Yuvi", "Rohit", "Bumrah"), "Fail: After click on drop down arrow, items in list does not matched on next form");

				 FrameworkUnitTestAssertion.Assert(secondMultiSelectDropDownList.IsItemsSelected("Yamaha", "Kawasaki", "Ducati", "Honda"), "Fail: Selected items does not matched on next form");
				 secondMultiSelectDropDownList.Click();
				 FrameworkUnitTestAssertion.Assert(secondMultiSelectDropDownList.IsInList("Dhoni", "FZ", "Raina", "Faf"), "Fail: After click on drop down arrow, items in list does not matched on next form");

				 //Navigate to third form to check for multiselect default selected items with data flow.
				 SecondformNavigateThirdFormButton.Click();
				 runPage.WaitForFormSubmit();

				 SilverMultiSelectDropdown thirdFormMultiSelectDatFlowDropDownList = runPage.GetComponentByID<SilverMultiSelectDropdown>("25e8b23e-a899-4ca0-9038-7a07f14caf65");
				 SilverButton thirdFormNavigateForthFormButton = runPage.GetComponentByID<SilverButton>("8eb2916e-7cfe-4e3f-bc7e-23c38b4e051d");
				 SilverCheckBoxList dataFlowSourceCheckBoxList = runPage.GetComponentByID<SilverCheckBoxList>("38749d52-60aa-443e-8980-a0b39f1da336");
				 SilverEventButton dataFlowTriggereventButton = runPage.GetComponentByID<SilverEventButton>("55b44531-0a9a-477a-b658-0914c6986831");
				 FrameworkUnitTestAssertion.Assert(thirdFormMultiSelectDatFlowDropDownList.IsLoaded, "Fail: 3rd Form: Multi-Select DropDown list control which gets value via data flow at startup is not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(thirdFormNavigateForthFormButton.IsLoaded, "Fail: 3rd Form: Silver button control not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(dataFlowSourceCheckBoxList.IsLoaded, "Fail: 3rd Form: SilverCheckBoxList control not loaded on the form");
				 FrameworkUnitTestAssertion.Assert(dataFlowTriggereventButton.IsLoaded, "Fail: 3rd Form: SilverEventButton control not loaded on the form");

				 // The check boxes are waited for before HasCheckBoxes runs, and bln_Flag records
				 // whether all four expected boxes are present.
				 dataFlowSourceCheckBoxList.WaitForCheckBoxes();
				 bool bln_Flag = dataFlowSourceCheckBoxList.HasCheckBoxes("Google", "CAT", "Huawei", "Microsoft");
				 FrameworkUnitTestAssertion.Assert(bln_Flag, "'Phone Brands CheckBoxList' is not loaded on");

				 // On load this dropdown holds three constant default selections, even though it
				 // also gets its value through data flow on startup with outside values allowed.
				 // The assertion message states this setup.
				 FrameworkUnitTestAssertion.Assert(thirdFormMultiSelectDatFlowDropDownList.IsItemsSelected("Nokia", "OnePlus", "HTC"), "Fail: 3rd Form: Multiselect drop down does not have given constant selected items on form load, when control gets value via data flow on startup and 'Allow External Values to be selected' property is true");
				 thirdFormMultiSelectDatFlowDropDownList.Click();
				 FrameworkUnitTestAssertion.Assert(thirdFormMultiSelectDatFlowDropDownList.IsInList("Apple", "Motorola", "Samsung", "BlackBerry", "Sony", "LG"), "Fail: 3rd Form: Multi-Select DropDown List does not have the expected items on the list, when it gets data via data flow on startup.");
				 thirdFormMultiSelectDatFlowDropDownList.SelectItemFromTheOpenList("Apple");
				 thirdFormMultiSelectDatFlowDropDownList.AssertSelectedItemCount(4, "Selected item count does not match after adding item from the list", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(thirdFormMultiSelectDatFlowDropDownList.IsItemsSelected("Apple", "Nokia", "OnePlus", "HTC"), "Fail: 3rd Form: Selected Item does not match after adding item from the drop down list when Multiselect drop down have constant selected items on form load, and gets value via data flow on startup and 'Allow External Values to be selected' property is true");
				 thirdFormMultiSelectDatFlowDropDownList.RemoveItems("Nokia");
				 thirdFormMultiSelectDatFlowDropDownList.AssertSelectedItemCount(3, "Selected item count does not match after removing item from the selected list", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(thirdFormMultiSelectDatFlowDropDownList.IsItemsSelected("Apple", "OnePlus", "HTC"), "Fail: 3rd Form: Selected Item does not match after removing item from the selected list when Multiselect drop down have constant selected items on form load, and gets value via data flow on startup and 'Allow External Values to be selected' property is true");

				 thirdFormMultiSelectDatFlowDropDownList.Click();
				 FrameworkUnitTestAssertion.Assert(thirdFormMultiSelectDatFlowDropDownList.IsInList("Motorola", "Samsung", "BlackBerry", "Sony", "Nokia", "LG"), "Fail: 3rd Form: Multi-Select DropDown List does not have the expected items on the list, when it gets data via data flow on startup.");
				 // Setting two check boxes and clicking the event button sends those values into
				 // the dropdown through data flow. Unlike the source-to-target links on the first
				 // form, the existing three selections are kept, so the count becomes 3 + 2 = 5.
				 dataFlowSourceCheckBoxList.Selected = new string[] { "Google", "CAT" };
				 dataFlowTriggereventButton.Click();
				 thirdFormMultiSelectDatFlowDropDownList.AssertSelectedItemCount(5, "Selected item count does not match after adding external value via data flow", TimeSpan.FromSeconds(10));
				 FrameworkUnitTestAssertion.Assert(thirdFormMultiSelectDatFlowDropDownList.IsItemsSelected("Apple", "OnePlus", "HTC", "Google", "CAT"), "Fail: 3rd Form: Selected Item does not match after adding external value via data flow when 'Allow External Values to be selected' property is true");

				 //Navigate to fourth form: to check multiselect with silver user control
				 thirdFormNavigateForthFormButton.Click();
				 // After this submit, the two variables from the second form are reassigned. They
				 // are looked up again with the same component IDs that were used on the second
				 // form.
				 runPage.WaitForFormSubmit();
				 firstMultiSelectDropDownList = runPage.GetComponentByID<SilverMultiSelectDropdown>("e23a3dd7-b1a5-4715-b59d-c52e5f6c9422");
				 thirdFormNavigateForthFormButton = runPage.GetComponentByID<SilverButton>("84c98c88-f949-4d8a-a616-8ce0e992c39f");
				 FrameworkUnitTestAssertion.Assert(firstMultiSelectDropDownList.IsLoaded, "Fail: 4th Form: Multi-Select DropDown list control not loaded on the form");
				 // This assertion checks the reassigned button on the fourth form, whatever its
				 // message text says.
				 FrameworkUnitTestAssertion.Assert(thirdFormNavigateForthFormButton.IsLoaded, "Fail: 3rd Form: Silver button control not loaded on the form");

				 firstMultiSelectDropDownList.Click();
				 // The open list is expected to hold exactly the five values the third form ended
				 // with, which ties this check to every earlier step on the third form.
				 FrameworkUnitTestAssertion.Assert(firstMultiSelectDropDownList.IsInList("Apple", "OnePlus", "HTC", "Google", "CAT"), "Fail: 4th Form: Multi-Select DropDown List does not have the expected items on the list, when it gets value from the previous from which has default selected along with the data flow which update source at startup and control allow external values");
			 });
		}
	}
}
