/*
 * Browser tests, run through Selenium, for four property-grid editors: a check list (plain and
 * with a search box), an enum picker, a date-time link array and a drop-down. Each test runs
 * inside WebTestRunner.RunTest with a RemoteWebDriver. It opens the editor test dialog, drives one
 * editor through its page model, then calls SaveAndEditCreatedEntity to persist the entity and
 * reopen it, and checks that the values survived. Because each reopen or sub-dialog gives a new
 * dialog object, editor page models are fetched again by data label after every such step. A
 * finally block deletes the created entity under the same test name, so cleanup runs even when an
 * assertion throws.
 */
using System;
using System.Globalization;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {

        #region Check List Editor

        /// <summary>
        /// Checks that ToggleSelectionOfItem flips each listed item and that the result survives a
        /// save. Trace: the first call turns Dalrovel and Decisions on, the second turns Dalrovel
        /// off, and after reopening India is toggled on as well.
        /// </summary>
        [Test]
        public void CheckListEditorTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The same string is the dialog name given to OpenEditorTestDialog, the data label
                // of the editor and the key passed to DeleteCreatedEntity, so all three must stay
                // in step.
                string testName = "CheckListEditor";
                try
                {
                    PropertyGridDialog dialog = OpenEditorTestDialog(driver, out HomePage homePageObj, testName);
                    CheckListEditor checkList = dialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>(testName);
                    string[] items = new[] { "Dalrovel", "Decisions" };
                    // The selected-state assertion that follows only holds if both items start
                    // unselected on the freshly created entity.
                    checkList.ToggleSelectionOfItem(items);
                    checkList.AssertSelectedItems(items);
                    // Reusing items keeps the toggle and the deselect assertion working on the
                    // same single-item array.
                    items = new[] { "Dalrovel" };
                    checkList.ToggleSelectionOfItem(items);
                    checkList.AssertDeselectedItems(items);

                    // The dialog returned here replaces the old one, and the old checkList was
                    // bound to the earlier dialog, which is why the editor is looked up again on
                    // the next line.
                    dialog = SaveAndEditCreatedEntity(driver, dialog, homePageObj, testName);
                    checkList = dialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>(testName);
                    // The first toggle selected two items and the second deselected Dalrovel, so
                    // only Decisions should come back after saving.
                    checkList.AssertSelectedItems(new[] { "Decisions" }, "Fail: Selected item is not selected on checkList editor when editing created entity");
                    // After the reload only India is asserted here; whether Decisions is still
                    // selected is covered by the assertion just above.
                    items = new[] { "India" };
                    checkList.ToggleSelectionOfItem(items);
                    checkList.AssertSelectedItems(items);
                }
                finally
                {
                    // Runs whether the test passes or throws, so a failed run does not leave the
                    // entity behind for the next test that uses this name.
                    DeleteCreatedEntity(testName);
                }

            });
        }

        /// <summary>
        /// Uses two editors in the same dialog: "CheckListEditorWithSearchBox" with 32 items and
        /// "CheckListEditor" with 3. testName stays "CheckListEditor" for opening and deleting,
        /// while the data labels pick the editor being checked.
        /// </summary>
        [Test]
        public void CheckListEditorWithSearchBoxTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                string testName = "CheckListEditor";
                try
                {
                    PropertyGridDialog dialog = OpenEditorTestDialog(driver, out HomePage homePageObj, testName);
                    CheckListEditor checkList = dialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("CheckListEditorWithSearchBox");
                    // 32 is the unfiltered baseline that the later counts after clearing the
                    // search and after reopening are compared against.
                    FrameworkUnitTestAssertion.Assert(checkList.AllItemsCount == 32, $"Fail: Not getting expect count of items on checkListEditor expected '32' getting '{checkList.AllItemsCount}'.");
                    // Search and check functionality.
                    checkList.Search.Text = "ar";
                    // The filter is applied only after Submit; the count of 11 that follows is the
                    // number of items matching "ar".
                    checkList.Search.Submit();
                    FrameworkUnitTestAssertion.Assert(checkList.AllItemsCount == 11, $"Fail: Not getting expect count of items on checkListEditor after searching with 'ar' expected '11' getting '{checkList.AllItemsCount}'.");
                    checkList.ToggleSelectionOfItem(new[] { "Uttar Pradesh" });
                    checkList.AssertSelectedItems(new[] { "Uttar Pradesh" });
                    // Selecting an item from the filtered result must not reset the search text;
                    // otherwise the later toggles would act on the full list.
                    FrameworkUnitTestAssertion.Assert(checkList.Search.Text == "ar", "Fail: Not getting expected search text inside search box when selecting any item from search result on check list editor, expected 'ar' getting '" + checkList.Search.Text + "' ");
                    checkList.ToggleSelectionOfItem(new[] { "Maharashtra", "Karnataka", "Bihar" });
                    // Selections build up across toggles in the filtered view: Uttar Pradesh from
                    // before plus the three just toggled, four in all.
                    checkList.AssertSelectedItems(new[] { "Uttar Pradesh", "Maharashtra", "Karnataka", "Bihar" }, "Fail: Not getting expected items as selected when selecting item after search.");
                    checkList.ToggleSelectionOfItem(new[] { "Karnataka" });
                    // Toggling Karnataka a second time deselects it, which leaves Uttar Pradesh,
                    // Maharashtra and Bihar selected.
                    checkList.AssertDeselectedItems(new[] { "Karnataka" }, "Fail: Not getting expected item as deselected when de-selecting item after search.");
                    checkList.Search.Remove();
                    FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(checkList.Search.Text), "Fail: Not getting expected search text inside search box when clearing search text on check list editor, expected null or empty but getting '" + checkList.Search.Text + "' ");
                    // After Remove the full list of 32 comes back, and the items selected while
                    // filtered must still be checked.
                    FrameworkUnitTestAssertion.Assert(checkList.AllItemsCount == 32, $"Fail: Not getting expect count of items on checkListEditor after removing search text expected '32' getting '{checkList.AllItemsCount}'.");
                    // Check selected items are checked after clearing search text.
                    checkList.ToggleSelectionOfItem(new[] { "Punjab" });
                    // Trace: Uttar Pradesh, Maharashtra and Bihar remain from the filtered session
                    // and Punjab is added, giving the four items asserted.
                    checkList.AssertSelectedItems(new[] { "Uttar Pradesh", "Maharashtra", "Punjab", "Bihar" }, "Fail: Not getting expected item as selected after removing search text.");
                    // Check - Select all and Deselect all items.
                    checkList = dialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("CheckListEditor");
                    FrameworkUnitTestAssertion.Assert(checkList.AllItemsCount == 3, $"Fail: Not getting expect count of items on checkListEditor expected '3' getting '{checkList.AllItemsCount}'.");
                    // With none of the three items selected yet, a single SelectDeselectAll is
                    // expected to select every item.
                    checkList.SelectDeselectAll();
                    checkList.AssertSelectedItems(new[] { "Decisions", "Dalrovel", "India" }, "Fail: Not getting expected items as selected after clicking on 'Select/Deselect All'");

                    // The first round trip checks both editors at once: the four search-box
                    // selections and the three select-all selections.
                    dialog = SaveAndEditCreatedEntity(driver, dialog, homePageObj, testName);
                    checkList = dialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("CheckListEditorWithSearchBox");
                    FrameworkUnitTestAssertion.Assert(checkList.AllItemsCount == 32, $"Fail: Not getting expect count of items on checkListEditor when editing created entity expected '32' getting '{checkList.AllItemsCount}'.");
                    checkList.AssertSelectedItems(new[] { "Uttar Pradesh", "Maharashtra", "Punjab", "Bihar" }, "Fail: Not getting expected items as selected after opening it again via edit action.");

                    checkList = dialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("CheckListEditor");
                    FrameworkUnitTestAssertion.Assert(checkList.AllItemsCount == 3, $"Fail: Not getting expect count of items on checkListEditor expected '3' getting '{checkList.AllItemsCount}'.");
                    checkList.AssertSelectedItems(new[] { "Decisions", "Dalrovel", "India" }, "Fail: Not getting expected items as selected after clicking on 'Select/Deselect All'");
                    // A second SelectDeselectAll while all three are selected is expected to clear
                    // them, so the button works as a toggle and not only as select-all.
                    checkList.SelectDeselectAll();
                    checkList.AssertSelectedItemCount(0, "Fail: All items are not get de-selected after clicking on 'Select/Deselect All' button.");

                    // The second round trip checks that an empty selection is persisted too, not
                    // only a non-empty one.
                    dialog = SaveAndEditCreatedEntity(driver, dialog, homePageObj, testName);
                    checkList = dialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("CheckListEditor");
                    FrameworkUnitTestAssertion.Assert(checkList.AllItemsCount == 3, $"Fail: Not getting expect count of items on checkListEditor expected '3' getting '{checkList.AllItemsCount}'.");
                    checkList.AssertSelectedItemCount(0, "Fail: All items are not de-selected when editing created entity.");
                    // The final submit must close the property grid; the spinner wait comes first
                    // so the closed check does not run while the save is still in progress.
                    dialog.SubmitValueOnPropertyGrid();
                    homePageObj.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value on EditorDialog, EditorDialog does not get closed");
                }
                finally
                {
                    DeleteCreatedEntity(testName);
                }
            });
        }

        #endregion

        #region EnumPick Editor

        /// <summary>
        /// The enum picker is driven through the ComboEditor page model. It checks the item count
        /// of the full list, a selection that survives a save, and an autocomplete selection after
        /// the entity is reopened.
        /// </summary>
        [Test]
        public void EnumPickerEditorTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                string testName = "EnumPickerEditor";
                try
                {
                    PropertyGridDialog dialog = OpenEditorTestDialog(driver, out HomePage homePageObj, testName);
                    ComboEditor enumPicker = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("EnumPickerEditorForFolderPick");
                    // The list is opened through the arrow button before counting, so the count of
                    // 10 is the full, unfiltered list.
                    enumPicker.ClickOnDropDownButton();
                    enumPicker.AssertListItemsCount(10, "Fail: Not getting expect count of items on list when clicking on arrow icon of combo editor");
                    enumPicker.SelectItem("DefaultExpand");
                    string s = enumPicker.Text;
                    FrameworkUnitTestAssertion.Assert(s == "DefaultExpand", "Fail: Not getting expected item as selected, expected selected item as 'DefaultExpand' but getting '"+ s + "'");
                    // Saves and reopens; the editor is fetched again from the new dialog before
                    // its text is read.
                    dialog = SaveAndEditCreatedEntity(driver, dialog, homePageObj, testName);
                    enumPicker = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("EnumPickerEditorForFolderPick");
                    s = enumPicker.Text;
                    FrameworkUnitTestAssertion.Assert(s == "DefaultExpand", "Fail: Not getting expected item as selected when editing created entity, expected selected item as 'DefaultExpand' but getting '" + s + "'");
                    // The input is emptied before "Ro" is typed, so only that text drives the
                    // autocomplete list that the next assertions inspect.
                    enumPicker.ClearText();
                    enumPicker.Text = "Ro";
                    FrameworkUnitTestAssertion.Assert(enumPicker.IsListOpen(2), "Fail: After entering text as 'Ro' under input, auto complete list is not displayed.");
                    FrameworkUnitTestAssertion.Assert(enumPicker.HasItem("Root"), "Fail: After entering text as 'Ro' under input, 'Root' item is not displayed under auto complete list.");
                    enumPicker.SelectItem("Root");
                    // The list is opened again after the selection so that MatchSelectedItem can
                    // check Root is marked as selected inside the list, not only shown in the
                    // input.
                    enumPicker.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(enumPicker.MatchSelectedItem("Root", 5), "Fail: 'Root' item is not selected on list when clicking on it.");
                }
                finally
                {
                    DeleteCreatedEntity(testName);
                }
            });
        }

        #endregion

        #region Date Time Link Array Editor

        /// <summary>
        /// Exercises adding, editing, removing and persisting DateTime items in a link array
        /// editor. Expected display strings are built in en-US "g" format and sorted by date,
        /// because the assertions expect items in ascending date order.
        /// </summary>
        [Test]
        public void DateTimeLinkArrayEditorTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                string testName = "DateTimeLinkArrayEditor";
                try
                {
                    PropertyGridDialog dialog = OpenEditorTestDialog(driver, out HomePage homePageObj, testName);
                    LinkArrayEditor arrayEditor = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    //add timeDate on dateTimeArrayEditor that is opened 
                    DateTime expectedDateTime = new DateTime(1995, 6, 12, 10, 55, 18);
                    // After each add the editor is looked up again from the dialog before it is
                    // used, as on the next lines.
                    AddDateTimeOnDateTimeArrayEditor(dialog, arrayEditor, expectedDateTime);
                    //reinitialize array editor and add dateTime
                    arrayEditor = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    // 2018-02-02 10:55:18 is later than the first value, 1995-06-12 10:55:18,
                    // which fixes the expected order after sorting.
                    DateTime dateTimeToAdd = new DateTime(2018, 2, 2, 10, 55, 18);
                    AddDateTimeOnDateTimeArrayEditor(dialog, arrayEditor, dateTimeToAdd);
                    //reinitialize array editor and check added dateTime are displayed in array editor in US format

                    arrayEditor = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    //the expected value to be added in list (expected in US format)
                    string added1V = WebTestsHelper.ConvertDateTimeToDifferentFormat(expectedDateTime, "g", new CultureInfo("en-US"));
                    // In en-US the "g" pattern is the short date plus the short time with no
                    // seconds, so 1995-06-12 10:55:18 reads 6/12/1995 10:55 AM.
                    string added2V = WebTestsHelper.ConvertDateTimeToDifferentFormat(dateTimeToAdd, "g", new CultureInfo("en-US"));
                    // The strings are sorted by their parsed value, not as text. Sorted as text,
                    // "2/2/2018 10:55 AM" would come before "6/12/1995 10:55 AM", which is the
                    // reverse of their dates.
                    string[] oldItems = new[] { added2V, added1V }.OrderBy(i => DateTime.Parse(i, new CultureInfo("en-US"))).ToArray();

                    arrayEditor.AssertItems(oldItems, "Fail: Not getting expected dateTime value on dateTimeLinkArrayEditor.");
                    //edit an item     
                    arrayEditor.Edit(0);
                    dialog.WaitForPortalSpinner();
                    // The edit form opens as its own property grid dialog, nested under the outer
                    // dialog, and must be set as a column property editor dialog before its
                    // editors are read.
                    PropertyGridDialog editEditorDlg = new PropertyGridDialog(dialog, "Edit DateTimeLinkArrayEditor", isInEditMode: true, closeDialog: true);
                    editEditorDlg.IsColumnPropertyEditorDialog = true;
                    DateAndTimeEditor dateTimeEditor = editEditorDlg.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DateTime");
                    // 2018-02-01 11:00 replaces the 1995 value and still sorts before 2018-02-02
                    // 10:55, so the expected list becomes the edited value followed by added2V.
                    DateTime editedDate = new DateTime(2018, 2, 1, 11, 0, 0);
                    dateTimeEditor.SelectDateTimeFromCalendar(editedDate, true);
                    editEditorDlg.SubmitValueOnPropertyGrid();
                    dialog.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(editEditorDlg.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add DateTimeArrayEditor' dialog does not get closed after clicking on 'OK' button");
                    arrayEditor = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    string editedValue = WebTestsHelper.ConvertDateTimeToDifferentFormat(editedDate, "g", new CultureInfo("en-US"));
                    oldItems = new[] { editedValue, added2V }.OrderBy(i => DateTime.Parse(i, new CultureInfo("en-US"))).ToArray();
                    arrayEditor.AssertItems(oldItems, "Fail: Not getting expected dateTime value on dateTimeLinkArrayEditor after editing a dateTime value.");
                    //delete an item
                    arrayEditor.Remove(1);

                    // The outer dialog page model is rebuilt from the home page by its title after
                    // the removal, and then marked as a column property editor dialog like the
                    // nested one.
                    dialog = new PropertyGridDialog(homePageObj, "Editors Test", isInEditMode: true, closeDialog: true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    arrayEditor = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    arrayEditor.AssertItems(new[] { editedValue }, "Fail: Not getting expected dateTime value on dateTimeLinkArrayEditor after deleting a dateTime value.");

                    // Uses the current time. The expected string is formatted from the same value,
                    // and "g" drops the seconds, so the check is made to the minute.
                    DateTime expectedDateTime1 = DateTime.Now;
                    AddDateTimeOnDateTimeArrayEditor(dialog, arrayEditor, expectedDateTime1);

                    //reinitialize array editor and check added dateTime are displayed in array editor in US format
                    arrayEditor = dialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    //the expected value to be added in list (expected in US format)
                    string added3V = WebTestsHelper.ConvertDateTimeToDifferentFormat(expectedDateTime1, "g", new CultureInfo("en-US"));

                    // The current time normally sorts after 2018-02-01 11:00, but the order is
                    // still computed by parsing, not written by hand.
                    oldItems = new[] { added3V, editedValue }.OrderBy(i => DateTime.Parse(i, new CultureInfo("en-US"))).ToArray();
                    arrayEditor.AssertItems(oldItems, "Fail: Not getting expected dateTime value on dateTimeLinkArrayEditor after adding current dateTime value.");

                    //save
                    PropertyGridDialog dialog2 = SaveAndEditCreatedEntity(driver, dialog, homePageObj, testName);
                    arrayEditor = dialog2.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    arrayEditor.AssertItems(oldItems, "Fail: Not getting expected dateTime value on dateTimeLinkArrayEditor after editing created entity.");
                    // 2001-01-10 03:04:05 falls between 1995 and 2018, so after sorting it comes
                    // first among the three remaining items: 2001, the edited 2018-02-01 value,
                    // then the current time.
                    DateTime expectedDateTime2 = new DateTime(2001, 1, 10, 3, 4, 5);
                    AddDateTimeOnDateTimeArrayEditor(dialog2, arrayEditor, expectedDateTime2);
                    //reinitialize array editor
                    arrayEditor = dialog2.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(testName);
                    //the expected value to be added in list (expected in US format)
                    string added4V = WebTestsHelper.ConvertDateTimeToDifferentFormat(expectedDateTime2, "g", new CultureInfo("en-US"));

                    // The three-item expectation shows that items saved before the reopen are kept
                    // when a new item is added afterwards.
                    oldItems = new[] { added4V, added3V, editedValue }.OrderBy(i => DateTime.Parse(i, new CultureInfo("en-US"))).ToArray();
                    arrayEditor.AssertItems(oldItems, "Fail: Not getting expected dateTime value on dateTimeLinkArrayEditor when adding a dateTime value after editing created entity.");
                }
                finally
                {
                    DeleteCreatedEntity(testName); //remove created entity for checking editor in future
                }
            });
        }

        #endregion

        #region DropDown Editor

        /// <summary>
        /// Covers the drop-down editor: the full list of 3, a selection that survives a save,
        /// autocomplete, exact and partial typed text, clearing, and keyboard navigation with the
        /// arrow keys and Enter.
        /// </summary>
        [Test]
        public void DropDownEditorTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                string testName = "DropDownEditor";
                try
                {
                    PropertyGridDialog dialog = OpenEditorTestDialog(driver, out HomePage homePageObj, testName);
                    ComboEditor dropDown = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>(testName);
                    dropDown.ClickOnDropDownButton();
                    dropDown.AssertListItemsCount(3, "Fail: Not getting expected count of items on list when clicking on arrow icon of combo editor");
                    dropDown.SelectItem("India");
                    string s = dropDown.Text;
                    FrameworkUnitTestAssertion.Assert(s == "India", "Fail: Not getting expected item as selected, expected selected item as 'India' but getting '" + s + "'");
                    // Saves and reopens, then fetches the drop-down again from the new dialog
                    // before India is checked.
                    dialog = SaveAndEditCreatedEntity(driver, dialog, homePageObj, testName);
                    dropDown = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>(testName);
                    s = dropDown.Text;
                    FrameworkUnitTestAssertion.Assert(s == "India", "Fail: Not getting expected item as selected when editing created entity, expected selected item as 'India' but getting '" + s + "'");
                    // The input is cleared so that the typed "Wa" alone drives the autocomplete
                    // list.
                    dropDown.Clear();
                    // "Wa" does not appear in "Dalrovel", yet Dalrovel is expected in the
                    // autocomplete list. The lookup therefore cannot be a plain prefix match on
                    // the visible text.
                    dropDown.Text = "Wa";
                    FrameworkUnitTestAssertion.Assert(dropDown.IsListOpen(2), "Fail: After entering text as 'Wa' under input, auto complete list is not displayed.");
                    FrameworkUnitTestAssertion.Assert(dropDown.HasItem("Dalrovel"), "Fail: After entering text as 'Wa' under input, 'Dalrovel' item is not displayed under auto complete list.");
                    dropDown.SelectItem("Dalrovel");
                    s = dropDown.Text;
                    FrameworkUnitTestAssertion.Assert(s == "Dalrovel", "Fail: Not getting expected item as selected when selecting a item using auto complete after editing created entity, expected selected item as 'Dalrovel' but getting '" + s + "'");
                    dropDown.Clear();
                    // The spinner wait comes before the empty-text check, so the text is read only
                    // after the clear has finished.
                    dialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(dropDown.Text), $"Drop down editor value does not gets clear after clearing it");
                    // Full text is typed and the list is then opened, to check that an exact match
                    // is marked as the selected item in the list.
                    dropDown.Text = "Decisions";
                    dropDown.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(dropDown.MatchSelectedItem("Decisions", 5), "Fail: 'Decisions' item is not selected in the list, when enter full text in the input.");
                    dropDown.Clear();
                    dialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(dropDown.Text), $"Drop down editor value does not gets clear after clicking on the cross icon.");
                    dropDown.Text = "Wave";
                    // Enter on the partial text "Wave" must resolve to Dalrovel, the same item
                    // that "Wa" brought up.
                    dropDown.SendKey(Keys.Enter);
                    s = dropDown.Text;
                    FrameworkUnitTestAssertion.Assert(s == "Dalrovel", "Fail: Not getting expected item as selected when selecting it using partial text, expected selected item as 'Dalrovel' but getting '" + s + "'");
                    // The list is reopened to confirm that the Enter on partial text selected
                    // Dalrovel in the list, not only in the input text.
                    dropDown.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(dropDown.MatchSelectedItem("Dalrovel", 5), $"Fail: 'Dalrovel' item is not selected when selecting it using partial text.");
                    dropDown.Clear();
                    dialog.WaitUntilSpinnerGone();
                    // After clearing, the list must be closed; the ArrowDown that follows relies
                    // on this to show that the key opens it.
                    FrameworkUnitTestAssertion.Assert(!dropDown.IsListOpen(2), $"Fail: List does not get closed after clicking on the cross icon.");
                    // On an empty, closed input, ArrowDown opens the list and focuses its first
                    // item, Decisions. The next ArrowDown moves to India and ArrowUp comes back,
                    // so Decisions comes before India in the list.
                    dropDown.SendKey(Keys.ArrowDown);
                    FrameworkUnitTestAssertion.Assert(dropDown.IsListOpen(2), $"Fail: List does not get open after pressing the ArrowDown key.");
                    FrameworkUnitTestAssertion.Assert(dropDown.ItemHasFocus("Decisions", 5), $"Fail: 'Decisions' item does not get focus when opened the list by pressing the ArrowDown key.");
                    dropDown.SendKey(Keys.ArrowDown);
                    FrameworkUnitTestAssertion.Assert(dropDown.ItemHasFocus("India", 5), $"Fail: 'India' item does not get focus after pressing the ArrowDown key when 'Decisions' item has the focus.");
                    dropDown.SendKey(Keys.ArrowUp);
                    FrameworkUnitTestAssertion.Assert(dropDown.ItemHasFocus("Decisions", 5), $"Fail: 'Decisions' item does not get focus after pressing the ArrowUP key when 'India' item has the focus.");
                    // Enter commits the item that currently has focus, which after the up and down
                    // moves is Decisions.
                    dropDown.SendKey(Keys.Enter);
                    s = dropDown.Text;
                    FrameworkUnitTestAssertion.Assert(s == "Decisions", "Fail: 'Decisions' item does not get selected after pressing the Enter key when the 'Decisions' node has the focus, getting selected type as '" + s + "'");
                }
                finally
                {
                    // Removes the DropDownEditor entity whether or not the assertions above
                    // passed.
                    DeleteCreatedEntity(testName);
                }
            });
        }

        #endregion
    }
}
