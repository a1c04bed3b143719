/*
 * Drives the input data definition designer's row table through Selenium for UI tests. It can add,
 * name, type, reorder, remove and map rows, and it asserts row counts, names and mapping values. A
 * ListView holds a designer surface element and a BaseDesignerPage, and finds rows through
 * GetAllRows, which waits until the table shows at least one row. SelectRow is the only place
 * SelectedRow is set, so it must run before SetRowName, SetRowType, ClickIsListCheckBox or the
 * edit-icon members. SampleSetOptions carries the inputs for the sample-set flow.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Design.Flow.Mapping;
using Decisions.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.Designers.InputDataDesigner
{
    /// <summary>
    /// responsible for the list view of Input data definition designer
    /// </summary>
    public class ListView
    {
        /// <summary>
        /// Row most recently passed to SelectRow; it stays null until the first selection, so
        /// members that read it fail before then.
        /// </summary>
        private IWebElement SelectedRow { get; set; }
        private readonly IWebElement designerSurface;
        private readonly BaseDesignerPage basePage;

        internal ListView(IWebElement designerSurface, BaseDesignerPage page)
        {
            basePage = page;
            this.designerSurface = designerSurface;
        }

        /// <summary>
        /// Looked up again with a wait on every access, so each caller gets the table as it is at
        /// that moment.
        /// </summary>
        private IWebElement DataDefinitionTable =>
            designerSurface.FindElementSafeWithWait(By.ClassName("dp-data-definition-table"));

        public ListView AddRow(DataDescription data)
        {
            // Only name, type, list and null flags are forwarded, so the type is chosen by opening
            // the combo box through its arrow icon.
            AddRow(data.Name, data.FormattedTypeName, data.IsList, data.CanBeNull);
            return this;
        }

        public void UnselectDataRow()
        {
            var List = designerSurface.FindElementSafeWithWait(By.ClassName("dp-data-list-view"));
            Actions moveAction = new Actions(basePage.GetDriver());
            // Clicks at a 5,5 pixel offset inside the list container itself rather than on any row
            // element.
            moveAction.MoveToElement(List, 5, 5).Click().Perform();
        }

        public ListView AddRow(string name, string typeName = null, bool isList = false, bool canBeNull = false , bool searchAndSelect = false, bool openListByArrowDown = false)
        {
            // Always fills the last row, and selects it first because the setters below all act on
            // SelectedRow.
            var row = GetLastRow();
            row.ScrollIntoView();
            SelectRow(row);
            SetRowName(name);
            // The type is left untouched when typeName is null or empty; the list and null flags
            // are applied independently after it.
            if (!String.IsNullOrEmpty(typeName)) SetRowType(typeName, searchAndSelect, openListByArrowDown);
            if (isList) ClickIsListCheckBox();
            if (canBeNull) ClickCanBeNull();
            return this;
        }

        public void SetRowName(string name)
        {
            var nameInput = SelectedRow.FindElement(By.ClassName("dpc-text-input"));
            FrameworkUnitTestAssertion.AssertNotNull(nameInput, "Input not found");
            nameInput.Click();
            // Clears and retypes until the input's value equals name exactly, for up to five
            // seconds, so a partial or appended value is not accepted.
            basePage.WaitUntil(() =>
            {
                nameInput.ClearValue();
                nameInput.SendKeys(name);
                return nameInput.GetAttribute("value") == name;
            },TimeSpan.FromSeconds(5));
            // After a fixed one-second pause, the row itself is clicked so the click lands off the
            // name input.
            Thread.Sleep(1000);
            SelectedRow.Click();
        }

        public void AssertLastRowAutoSelected()
        {
            var selectedRow = GetLastRow();

            // Selection is judged only by the row's selected CSS class.
            FrameworkUnitTestAssertion.Assert(selectedRow.HasClass("dp-data-definition-row--selected"), "Fail: Last Row is not auto selected");

            IWebElement nameInput = selectedRow.FindElementSafeWithWait(By.ClassName("dpc-text-field"));
            // Focus is checked by comparing the name field with the driver's currently active
            // element.
            FrameworkUnitTestAssertion.Assert(nameInput.Equals(basePage.GetDriver().SwitchTo().ActiveElement()), "Fail: Last Row's name input box is not in focus by default");
        }


        /// <summary>
        /// Sets the type of the selected row by picking it from the type list
        /// </summary>
        /// <param name="inputType">text that refers to the list item that will be selected</param>
        /// <param name="SearchAndSelect">true to type text into combo box and click list item, false to select the item from the list</param>
        public void SetRowType(string inputType, bool SearchAndSelect, bool openListByArrowDown = false)
        {
            CommonComboBox comboBox_input = new CommonComboBox(basePage, SelectedRow);
            // Without search, inputType is not typed; the list is opened by ArrowDown or the arrow
            // icon and inputType is used only to find the item.
            if (!SearchAndSelect)
            {
                if (openListByArrowDown) comboBox_input.AppendText(Keys.ArrowDown);
                else comboBox_input.ClickOnArrowIcon();

            }
            else
            {
                comboBox_input.Clear();
                comboBox_input.Value = inputType;
                // In search mode the list must appear within ten seconds after typing, or the test
                // fails here.
                FrameworkUnitTestAssertion.Assert(comboBox_input.IsListDisplayed(timeout: 10), "After type " + inputType + " in the combobox, list does not get open");
            }

            comboBox_input.PerformActionOnList(List =>
            {
                var tree = new TreeView(basePage.GetDriver(), List);
                tree.PerformActionOnContainer(treeContainer =>
                {
                    // Waits up to sixty seconds for the first tree node whose text contains
                    // inputType, ignoring case. For example, "string" can match a node labelled
                    // "String" or "StringList", whichever comes first in the tree.
                    IWebElement item = basePage.GetDriver().GetWaitableDriver(60).UntilWithoutTimeout(d =>
                        treeContainer.FindElementsSafe(By.ClassName(tree.anchorNodeClassName))
                            .FirstOrDefault(s => s.Text.Contains(inputType, StringComparison.OrdinalIgnoreCase)));
                    FrameworkUnitTestAssertion.AssertNotNull(item,
                        $"Fail: '{inputType}' is not present in the list.");
                    item.Click();
                });
            });
        }

        public void ClickIsListCheckBox()
        {
            var isListCell = SelectedRow.FindElement(By.ClassName("dp-data-definition-row__is-list-cell"));
            FrameworkUnitTestAssertion.AssertNotNull(isListCell, "CheckBox not found");
            var isListCheckBox = isListCell.FindElement(By.CssSelector("input[type='checkbox']"));
            isListCheckBox.Click();
        }

       public void ClickCanBeNull()
        {
             // Can Be Null is set through the right sidebar's property grid, not a row cell. It is
             // always set to true, whereas ClickIsListCheckBox toggles the box with a click.
             basePage.RightSideBar.WaitForLoading();
             BasePropertyGrid  propertyGrid = basePage.RightSideBar.Properties;
            BoolEditor boolEditor =  propertyGrid.GetEditorByDataLabel<BoolEditor>("Can Be Null");
            boolEditor.Value = true;
        }

        private IWebElement GetLastRow()
        {
            // GetAllRows asserts at least one row, so Last always has an element to return.
            return GetAllRows().ToList().Last();
        }

        public IWebElement GetRow(uint number)
        {
            DesignerTestHelper.WaitReloading(basePage.GetDriver());
            var rows = GetAllRows().ToList();
            // An index past the end falls back to the last row. With three rows, number 2 gives
            // rows[2], and number 5 fails the check (2 >= 5) and also gives rows[2].
            if (rows.Count - 1 >= number) return rows[(int)number];
            else return rows.Last();
        }

        IWebElement GetRowMoveIcon(uint index, bool isMoveUpIcon, int waitTime = 10)
        {
            string className = isMoveUpIcon ? "dp-data-definition-row__move-up" : "dp-data-definition-row__move-down";
            var row = GetRow(index);
            // Hovers the row first, then waits up to waitTime seconds for the move icon inside it.
            row.Hover();
            return row.FindElementSafeWithWait(By.ClassName(className), waitTime);
        }

        public ListView MoveUp(uint index)
        {
            var upIcon = GetRowMoveIcon(index, true);
            upIcon.Click();
            return this;
        }

        public ListView MoveDown(uint index)
        {
            var downIcon = GetRowMoveIcon(index, false);
            downIcon.Click();
            return this;
        }

        public ListView MoveDownByKey(uint index, int times = 1)
        {
            MoveRowByKeys(index, false, times);
            return this;
        }

        public ListView MoveUpByKey(uint index, int times = 1)
        {
            MoveRowByKeys(index, true, times);
            return this;
        }

        void MoveRowByKeys(uint index, bool isUp, int times)
        {
            // The row is selected first, and the active element is read once after that, so every
            // keystroke goes to the same focused element.
            SelectRow(index);
            var activeElement = basePage.GetDriver().SwitchTo().ActiveElement();
            for (int count = 0; count < times; count++)
            {
                // Each pass sends Shift with Up or Down; a times of zero or less sends nothing.
                activeElement.SendKeys(Keys.Shift + (isUp ? Keys.Up : Keys.Down));
            }
        }

        public bool CanRowMoveDown(uint index)
        {
            // Uses a short two-second wait and reports false when the icon is missing or hidden.
            var downIcon = GetRowMoveIcon(index, false, 2);
            return downIcon != null && downIcon.Displayed;
        }

        public bool CanRowMoveUp(uint index)
        {
            var upIcon = GetRowMoveIcon(index, true, 2);
            return upIcon != null && upIcon.Displayed;
        }

        public PropertyGridDialog ClickOnEditIconOfSelectedRow()
        {
            ClickOnEditInputIconOfSelectedRow();
            basePage.WaitUntilSpinnerGone();
            // The dialog is bound to the ".dp-property-grid-layer" selector only after the spinner
            // has cleared.
            return new PropertyGridDialog(".dp-property-grid-layer", basePage);
        }

        public PropertyGridDialog EditInputMapping(uint rowIndex)
        {
            SelectRow(GetRow(rowIndex));
            return ClickOnEditIconOfSelectedRow();
        }

        public PropertyGridDialog EditInputMapping(string inputName)
        {
            // If no row has this exact name, GetRow returns null and SelectRow fails on it.
            SelectRow(GetRow(inputName));
            return ClickOnEditIconOfSelectedRow();
        }

        IWebElement EditButton => SelectedRow.FindElementSafeWithWait(By.ClassName("dp-data-definition-row__edit-icon"));

        public bool IsEditInputMappingButtonDisplyed(string inputName)
        {
            SelectRow(GetRow(inputName));
            return EditButton != null && EditButton.Displayed;
        }

        void ClickOnEditInputIconOfSelectedRow()
        {
            EditButton.Click();
        }

        public void SetMapping(object inputNameOrRowIndex, MappingType mappingName ,  bool closeLayer = true)
        {
            // Dispatches on the runtime type: a string selects by name, and anything else goes
            // through Convert.ToUInt32. An int 2 selects row 2, a negative number throws
            // OverflowException, and null throws at GetType.
            if (inputNameOrRowIndex.GetType() == typeof(string))
                EditInputMapping((string) inputNameOrRowIndex);
            else 
                EditInputMapping(Convert.ToUInt32(inputNameOrRowIndex));
            var propertyGrid = basePage.GetDriver().FindElementSafeWithWait(By.ClassName("dp-property-grid-layer"));
            // The dropdown item is matched by the text EnumUtility.GetName returns for
            // mappingName, searched within the property grid layer.
            WebElementHelper.SelectCommonDropdownItem(basePage.GetDriver().GetWaitableDriver() , EnumUtility.GetName(typeof(MappingType) , mappingName), propertyGrid);
            // Closing clicks the first ".dp-button" found inside the layer.
            if (closeLayer) propertyGrid.FindElementSafeWithWait(By.ClassName("dp-button")).Click();
        }

        public IWebElement GetRow(string inputName)
        {
            DesignerTestHelper.WaitReloading(basePage.GetDriver());
            var rows = GetAllRows().ToList();
            // Exact, case-sensitive comparison against each row's name input value; returns null
            // when no row matches.
            return rows.FirstOrDefault(s => s.FindElementSafe(By.ClassName("dpc-text-input")).GetAttribute("value").Equals(inputName));
        }

       public ListView SelectRow(uint index) => SelectRow(GetRow(index));

        ListView SelectRow(IWebElement row)
        {
            // Selection clicks the name column, then records the row so later members can act on
            // it.
            row.FindElementSafe(By.ClassName("dp-data-definition-row__name-column")).Click();
            SelectedRow = row;
            return this;
        }

       public ListView RemoveRow(uint index, bool selectFirstRow = true) => RemoveRow(GetRow(index), selectFirstRow);

       public ListView RemoveRow(string name, bool selectFirstRow = true) => RemoveRow(GetRow(name), selectFirstRow);

       public ListView RemoveRow(IWebElement row, bool selectFirstRow = true)
       {
            row.ScrollIntoView();
            row.Click();

            basePage.DoSafeFromStaling(() =>
            {
                IWebElement removeButton = null;
                // Polls until the row's delete button is both found and displayed before clicking
                // it.
                basePage.WaitUntil(() =>
                {
                    removeButton = row.FindElement(By.ClassName("dp-data-definition-row__delete"));
                    return removeButton != null && removeButton.Displayed;
                });

                FrameworkUnitTestAssertion.AssertNotNull(removeButton, "X button not found");

                removeButton.Click();
            }); 

            // By default the first row is reselected afterwards, which again waits for the table
            // to reload.
            if (selectFirstRow) SelectRow(0);
            return this;
        }

        /// <summary>
        /// Selects and deletes all data defintion rows 
        /// </summary>
        public ListView RemoveAllRows()
        {
            // The rows are copied into an array before any deletion, so every originally listed
            // element is selected and sent Shift+Delete in turn.
            Array.ForEach(GetAllRows().ToArray(), row =>
            {
                SelectRow(row);
                basePage.SendKey(Keys.Shift + Keys.Delete);
            });
            return this;
        }

        public void AssertRowsCount(int expectedCount, int timeout = 5)
        {
            bool result = false ;
            int actaulRowCount = 0;
            // Recounts rows on each poll for up to timeout seconds. Because GetAllRows requires at
            // least one row, only counts of one or more can be confirmed.
            basePage.WaitUntil(() =>
            {
                actaulRowCount = GetAllRows().Count;
                return result = (actaulRowCount == expectedCount);
            } , TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"Fail: Not getting expected row count, expected: {expectedCount}, Actual: {actaulRowCount}");
        }

      private ICollection<IWebElement> GetAllRows()
      {            
           ICollection<IWebElement> rows = null ;
             var result = false;
             // Uses the page's default wait and keeps polling while the table is missing or has no
             // rows. The result flag keeps the last poll's outcome for the assertion after the
             // wait.
             basePage.WaitUntil(() =>
             {
                 var Table = DataDefinitionTable;
                 if (Table == null) return false;
                 rows = Table.FindElementsSafe(By.ClassName("dp-data-definition-row") );
                 return result = (rows!=null && rows.Count != 0) ;
             });

             FrameworkUnitTestAssertion.Assert(result, "Data Definition Rows Not Found");

             return rows;
      }
        public void CheckDefaultInputSpecifyDisabled()
        {
            var lastRow = GetLastRow();
            var cells = lastRow.FindElements(By.TagName("td")).ToList();
            // Passes when the last row has fewer than five td cells.
            FrameworkUnitTestAssertion.Assert((cells.Count < 5), "Wrong cells count");
        }

        public void PickOrCreateSampleSet(SampleSetOptions sampleSetOptions)
        {
            // Opens the sample-set callout through the first action button whose text is exactly
            // "Use Sample Set".
            designerSurface.FindElements(By.ClassName("dpc-designer-action__button")).FirstOrDefault(s => s.Text.Equals("Use Sample Set")).Click();
            var calloutLayer = basePage.GetDriver().GetWaitableDriver().GetElementByCssSelector( new CalloutLayer().SectionCssSelector + ":visible");
            // The action link is chosen by text containing the enum value; interpolating the enum
            // yields its member name.
            var actionValue = basePage.GetDriver().GetWaitableDriver().GetElementByCssSelector(calloutLayer, $".dpc-action-link:contains({sampleSetOptions.UseSampleSet})");
            actionValue.Click();

            // When picking, the item comes from the Recent or Project tab, or for any other tab it
            // is searched in All and clicked in its tree.
            if (sampleSetOptions.UseSampleSet == UseSampleSet.Pick)
            {
                PickElementRegistrationDialog pickDialog = new PickElementRegistrationDialog(basePage, "Create or Pick Report");
                if (sampleSetOptions.PickFromTab == Tabs.Recent)
                {
                    pickDialog.Recent.SelectItem(sampleSetOptions.SampleSetName);
                }
                else if (sampleSetOptions.PickFromTab == Tabs.Project)
                {
                    pickDialog.Project.SelectItem(sampleSetOptions.SampleSetName);
                }
                else
                {
                    pickDialog.All.Search(sampleSetOptions.SampleSetName);
                    pickDialog.All.TreeView.Click(sampleSetOptions.SampleSetName);
                }
                pickDialog.Pick();
            }
            else
            {
                // When creating, a new Report is built with the given data source and fields, then
                // the designer is closed, saved and awaited until it is gone.
                CreateEntityDialog entitySelectDialog = new CreateEntityDialog(basePage, "Create or Pick Report");
                entitySelectDialog.SelectTemplate("Report");
                CreateEntityNameDialog entityNameDialog = new CreateEntityNameDialog(basePage, "Create Report");
                entityNameDialog.Name = sampleSetOptions.SampleSetName;
                entityNameDialog.Create();
                ReportDesigner designer = new ReportDesigner(basePage.GetDriver());
                FrameworkUnitTestAssertion.AssertNotNull(sampleSetOptions.DataSourceName, "Data Source name cannot be null");
                FrameworkUnitTestAssertion.AssertNotNull(sampleSetOptions.DataFields, "Data Fields name cannot be null");

                designer.AddDataSource(sampleSetOptions.DataSourceName);
                designer.AddDataFields(sampleSetOptions.DataFields);
                designer.Header.ClickOnCloseIcon();
                var Save_dialog = new ElementRegistrationDialog(basePage, "Save Report");
                Save_dialog.Save();
                designer.Header.WaitForSaving();
                designer.WaitUntilDesignerClosed();
            }

            // Both paths end at the same confirmation, whose text must match exactly. After Yes
            // and the spinner clears, the row count must equal ExpectedInputCount.
            var yesOrNoWarningDialog = new WarningMessageDialog(basePage);
            string expectedMessage = "You are about to pick Default Sample Set that would replace your existing defined input data. Do you want to proceed?";
            string actualMessage = yesOrNoWarningDialog.GetMessage();
            FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage, $"Fail: Warning message does not matched on the 'Default Sample Set' warning dialog, expected '{expectedMessage}' but getting '{actualMessage}'");
            yesOrNoWarningDialog.ClickYes();
            basePage.WaitUntilSpinnerGone();
            var allRows = GetAllRows().ToList();
            FrameworkUnitTestAssertion.Assert(allRows.Count == sampleSetOptions.ExpectedInputCount, $"Row data count does not matched after create/pick sample set, expected: {sampleSetOptions.ExpectedInputCount} but getting: {allRows.Count}");

        }

        public string GetSelectedMappingPath(uint rowIndex, MappingType mappingType)
        {
            // Where the shown value is read depends on the mapping type, and square brackets are
            // stripped, so "[Flow.Name]" becomes "Flow.Name".
            switch (mappingType)
            {
                case MappingType.Constant:
                case MappingType.ConstantDateAndTime:
                    var anyMapping =  GetRow(rowIndex).FindElementSafe(By.CssSelector(".dp-data-definition-row__input-cell [type = 'text']"))?.GetAttribute("value").Replace("[", "").Replace("]", "") ;
                    // With no text input in the input cell, the inline editor's text is returned
                    // as it is, without bracket removal.
                    if (anyMapping == null)
                    {
                        anyMapping = GetRow(rowIndex).FindElementSafe(By.ClassName("tt-inline-editor"))?.Text; 
                    }
                    return anyMapping;
                case MappingType.SelectFromFlow:
                    return GetRow(rowIndex).FindElementSafe(By.ClassName("mrd-editable-value")).Text.Replace("[", "").Replace("]", "");
                default:
                    return GetRow(rowIndex).FindElementSafe(By.ClassName("tt-text-item")).Text.Replace("[", "").Replace("]", "");
            }
        }

        public void AssertHasRows(params string [] names)
        {
            bool hasRow = false;
            string rowName = "";
            // Names are checked in order, and checking stops after the first missing one. For
            // "A","B","C" with B missing, rowName becomes "B", C is skipped, and the assertion
            // fails naming B. An empty names array leaves hasRow false and also fails.
            Array.ForEach(names, name =>
            {
                if (!string.IsNullOrEmpty(rowName)) return;
                hasRow = GetAllRows().Any(s => s.FindElementSafe(By.CssSelector(".dp-data-definition-row__name-cell input")).GetAttribute("value").Equals(name));
                if (!hasRow)
                {
                    rowName = name;
                }
            });
            
             FrameworkUnitTestAssertion.Assert(hasRow, $"{rowName} input does not displayed");
        }

        public bool MatchSelectedMappingPathValue(uint rowIndex, MappingType mappingType, string value, int timeout = 10)
        {
            var result = false;
            // Polls until the read mapping path equals value exactly, returning the last
            // comparison instead of asserting.
            basePage.WaitUntil(() => result = this.GetSelectedMappingPath(rowIndex, mappingType) == value, TimeSpan.FromSeconds(timeout));
            return result;
        }
    }
    /// <summary>
    /// Inputs for PickOrCreateSampleSet. PickFromTab applies only when picking, DataSourceName and
    /// DataFields only when creating, and ExpectedInputCount is checked after confirmation.
    /// </summary>
    public class SampleSetOptions
    {
        public string SampleSetName { get; set; }
        public UseSampleSet UseSampleSet { get; set; }
        public Tabs PickFromTab { get; set; }
        public string DataSourceName { get; set; }
        public string[] DataFields { get; set; }
        public int ExpectedInputCount { get; set; }
    }
}
