/*
 * Drives the Data Definitions dialog of a web designer through Selenium for UI tests. It finds the
 * dialog's rows, edits a row's name, type, list and nullability flags, moves and removes rows, and
 * sets or reads input mappings. Most edits act on SelectedRow, which SelectRow sets and which
 * SetRowName, SetRowType, ClickIsListCheckBox and the mapping helpers read, so a row must be
 * selected before those are called. Row lookups query the page again on every call, and checks
 * report through FrameworkUnitTestAssertion.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorveNor.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.Common;
using NUnit.Framework;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using Serilog;

namespace JaltaTec.UnitTests.Web.Designers
{
	/// <summary>
	/// Page model for the Data Definitions dialog, whose SelectedRow property holds the row element
	/// last clicked through SelectRow.
	/// </summary>
	public class DataDefinitionEditor : Dialog
	{
		public IWebElement SelectedRow { get; set; }

		/// <summary>
		/// The base Dialog is given ".ui-dialog-content" as its container selector, and the title
		/// defaults to "Data Definitions".
		/// </summary>
		public DataDefinitionEditor(BasePage basePage, string dialogTitle = "Data Definitions") : base(basePage,
			dialogTitle, ".ui-dialog-content", true, true)
		{
		}

		public DataDefinitionEditor AddRow(DataDescription data)
		{
			// searchAndSelect is always false here, so the type is chosen by opening the combo's
			// dropdown rather than by typing into it.
			AddRow(data.Name, data.FormattedTypeName, data.IsList, data.CanBeNull, false);
			return this;
		}

		public DataDefinitionEditor AddRow(string name, string typeName = null, bool isList = false,
			bool canBeNull = false, bool searchAndSelect = false)
		{
			// The last row in the list is clicked and becomes SelectedRow, and every later step
			// writes into it. The type is skipped when null or empty, and each flag is set by a
			// single click, which toggles the row's current state.
			IWebElement lastRow = GetLastRow();
			SelectRow(lastRow);
			SetRowName(name);

			if (!String.IsNullOrEmpty(typeName))
				SetRowType(typeName, searchAndSelect);

			if (isList)
				ClickIsListCheckBox();

			if (canBeNull)
				ClickCanBeNull();

			return this;
		}

		/// <summary>
		/// Default Input properties dialog
		/// Specify input editor disabled
		/// </summary>
		public void CheckDefaultInputSpecifyDisabled()
		{
			// Passes when the first .dd-row under .dp-datadefinitions has at most four td cells.
			IWebElement containerElem = WaitableDriver.GetElementByCssSelector(".dp-datadefinitions .dd-row", true);

			List<IWebElement> labels = containerElem.FindElements(By.TagName("td")).ToList();

			FrameworkUnitTestAssertion.Assert(labels.Count < 5, "Wrong cells count");
		}

		public IWebElement GetLastRow()
		{
			// Depends on GetAllRows having waited until at least one row exists.
			return GetAllRows().ToList().Last();
		}

		public IWebElement GetRow(uint number)
		{
			DesignerTestHelper.WaitReloading(_driver);

			var rows = GetAllRows().ToList();

			// An index past the end is clamped to the last row. For example, with 3 rows and
			// number 5, 2 < 5 holds, so rows[2] is returned.
			if (rows.Count - 1 < number)
				return rows.Last();

			return rows[(int)number];
		}

		public IWebElement GetRow(string inputName)
		{
			DesignerTestHelper.WaitReloading(_driver);

			var rows = GetAllRows().ToList();

			// The name match is exact and case-sensitive, and the result is null when no row's
			// nameInput value equals inputName.
			return rows.FirstOrDefault(s => s.FindElementSafe(By.Id("nameInput")).GetAttribute("value").Equals(inputName));
		}

		public ICollection<IWebElement> GetAllRows()
		{
			ICollection<IWebElement> rows = null;
			bool result = false;
			// Until polls this lambda. rows and result are captured outside it so that the final
			// poll's outcome is still available to the assertion below.
			WaitableDriver.Until(d =>
			{
				// Only .dd-row elements under dd-left-side inside this dialog's container are
				// counted.
				var rowsContainer = ContainerElement.FindElementSafe(By.ClassName("dd-left-side"));
				if (rowsContainer == null)
					return false;
				rows = rowsContainer.FindElementsSafe(By.ClassName("dd-row"));
				result = rows != null && rows.Count > 0;
				return result;
			});
			FrameworkUnitTestAssertion.Assert(result, "Data Definition Rows Not Found");

			return rows;
		}

		public DataDefinitionEditor SelectRow(uint index)
		{
			return SelectRow(GetRow(index));
		}

		public DataDefinitionEditor SelectRow(IWebElement row)
		{
			row.Click();

			SelectedRow = row;

			return this;
		}

		public void SetRowName(string name)
		{
			IWebElement input = SelectedRow.FindElement(By.Id("nameInput"));
			FrameworkUnitTestAssertion.AssertNotNull(input, "Input not found");

			// After the name is typed and a one-second pause, the row is clicked again, which
			// moves focus away from the name input.
			input.Click();
			input.Clear();
			input.SendKeys(name);
			Thread.Sleep(1000);
			SelectedRow.Click();
		}

		public void SetRowType(string inputType, bool SearchAndSelect)
		{
			ComboBoxPageElement productCombo = new ComboBoxPageElement(this, SelectedRow);
			// Without search, the dropdown is opened with the arrow button. With search, the type
			// name is typed into the combo so the tree is filtered. In both cases the node whose
			// text is inputType is then located in the combobox popup layer and clicked.
			if (!SearchAndSelect)
				productCombo.ClickOnArrowButton();
			else{
				productCombo.Text = inputType;
			}
			IWebElement comboboxPopup = GetElementByCss(".dp-popup-layer__combobox");
			var treeView = new TreeView(_driver, comboboxPopup);
			// The node is waited for up to 15 seconds.
			FrameworkUnitTestAssertion.Assert(treeView.IsNodeVisible(inputType, isVisibleExpected: true, timeout: 15), "Fail: '" + inputType + "' is not present on 'Data Definitions' dialog." );
			treeView.Click(inputType);
		}

		public void ClickIsListCheckBox()
		{
			// The list checkbox is the input inside the selected row's dp-check-holder.
			IWebElement checkBoxWrapper = SelectedRow.FindElement(By.ClassName("dp-check-holder"));
			FrameworkUnitTestAssertion.AssertNotNull(checkBoxWrapper, "CheckBox not found");

			IWebElement checkBox = checkBoxWrapper.FindElement(By.CssSelector("input[type='checkbox']"));
			checkBox.Click();
		}

		public void ClickCanBeNull()
		{
			// The Can Be Null checkbox is looked up in the visible property grid inside the
			// dialog, not in the row. Any exception from the lookups or the click inside the try
			// makes the poll return false so that Until tries again.
			WaitableDriver.Until(d =>
			{
				var popup = WaitableDriver.GetElementByCssSelector(ContainerElement,".dpc-property-grid:visible", false);

				try
				{
					var canBeNullGroup = WaitableDriver.GetElementByCssSelector(popup,"*[data-label='Can Be Null']", false);
					var canBeNullCheckbox = canBeNullGroup.FindElementSafe(By.CssSelector("[id*='canbenull']"));

					canBeNullCheckbox.Click();
				}
				catch
				{
					return false;
				}
				return true;
			});
			Thread.Sleep(1000);
		}

		public void CheckRowsCount(int shouldBe)
		{
			// Counts every .dd-row that GetAllRows finds.
			FrameworkUnitTestAssertion.Assert(GetAllRows().Count == shouldBe, "Wrong Rows Count");
		}

		public DataDefinitionEditor MoveUp(uint index)
		{
			// Waits up to 2 seconds, inside DoSafeFromStaling, for the .links-holder move-up link
			// to be displayed and clickable.
			SelectRow(index);
			IWebElement moveUpLink = null;
			DoSafeFromStaling(() => 
			{
				WaitUntil(() =>
				{
					moveUpLink = ContainerElement.FindElementSafe(By.CssSelector(".links-holder .dd-move-up"));
					return moveUpLink != null && moveUpLink.Displayed && moveUpLink.IsClickable();
				}, TimeSpan.FromSeconds(2));
			});

			moveUpLink.Click();

			// After row 1 moves up it becomes row 0, so the move-up link is expected to vanish.
			// This is waited for up to 2 seconds and then asserted.
			if (index == 1)
			{
				WaitUntil(() =>
				{
					moveUpLink = GetLinksHolder().FindElementSafe(By.ClassName("dd-move-up"));
					return moveUpLink == null;
				}, TimeSpan.FromSeconds(2));

				FrameworkUnitTestAssertion.AssertIsNull(moveUpLink, "Move Up link should not be available");
			}
 
			return this;
		}

		public DataDefinitionEditor MoveDown(uint index)
		{
			SelectRow(index);
			IWebElement moveDownLink = null;

			WaitUntil(() =>
			{
				moveDownLink = ContainerElement.FindElement(By.CssSelector(".links-holder .dd-move-down"));
				if (moveDownLink != null)
					return true;
				return false;
			});
			moveDownLink.Click();
			// The row count is read after the click. For example, with 4 rows, moving index 2 down
			// puts it at index 3, the last row, so the move-down link is expected to disappear.
			if (index == GetAllRows().Count - 2)
			{
				WaitUntil(() =>
				{
					moveDownLink = GetLinksHolder().FindElementSafe(By.ClassName("dd-move-down"));
					return moveDownLink == null;
				}, TimeSpan.FromSeconds(2));

				FrameworkUnitTestAssertion.AssertIsNull(moveDownLink, "Move Down link should not be available");
			}
			return this;
		}

		private IWebElement GetLinksHolder()
		{
			return WaitableDriver.GetElementByCssSelector(ContainerElement, ".links-holder", false);
		}

		public DataDefinitionEditor RemoveRow(uint index, bool selectFirstRow = true)
		{
			// Index clamping in GetRow means an index past the end removes the last row.
			return RemoveRow(GetRow(index), selectFirstRow);
		}

		public DataDefinitionEditor RemoveRow(IWebElement row, bool selectFirstRow = true)
		{
			// Clicking the row first makes its dp-delete-icon available. With selectFirstRow, row
			// 0 is selected afterwards so that SelectedRow points at a row still on the page.
			row.Click();

			DoSafeFromStaling(() =>
			{
				IWebElement removeButton = null;
				WaitUntil(() =>
				{
					removeButton = row.FindElement(By.ClassName("dp-delete-icon"));

					return removeButton != null && removeButton.Displayed;
				});

				FrameworkUnitTestAssertion.AssertNotNull(removeButton, "X button not found");

				removeButton.Click();
			});

			if (selectFirstRow)
				SelectRow(0);

			return this;
		}

		public DataDefinitionEditor RemoveRow(string inputName, bool selectFirstRow = true)
		{
			// inputName must match an existing row's name, because GetRow returns null otherwise.
			return RemoveRow(GetRow(inputName), selectFirstRow);
		}

		private IWebElement EditButton => SelectedRow.FindElementSafeWithWait(By.ClassName("dp-inline-mapping__edit-mapping-btn"), 10);

		public bool IsEditInputMappingButtonDisplyed(string inputName)
		{
			SelectRow(GetRow(inputName));
			return EditButton != null && EditButton.Displayed;
		}

		public void EditInputMapping(uint rowIndex)
		{
			SelectRow(GetRow(rowIndex));
			EditButton.Click();
		}

		public void EditInputMapping(string inputName)
		{
			SelectRow(GetRow(inputName));
			EditButton.Click();
		}

		public void SetMapping(uint rowIndex, MappingType mappingName)
		{
			EditInputMapping(rowIndex);
			// The enum member's name from EnumUtility.GetName is the text handed to
			// SelectMappingType.
			WebElementHelper.SelectMappingType(WaitableDriver, EnumUtility.GetName(typeof(MappingType), mappingName));
		}

		public void SetMapping(string inputName, MappingType mappingName)
		{
			EditInputMapping(inputName);
			WebElementHelper.SelectMappingType(WaitableDriver, EnumUtility.GetName(typeof(MappingType), mappingName));
		}

		public string GetSelecteMappingPathValue(uint rowIndex, MappingType mappingType)
		{
			// For Constant, the string input is tried first, then the number input, then the
			// inline edit field's text with square brackets stripped. For example, "[Flow.Name]"
			// becomes "Flow.Name". Every GetRow call waits for reloading again. Types without a
			// case fall through to the dp-inline-mapping__value text.
			switch (mappingType)
			{
				case MappingType.Constant:
					return GetRow(rowIndex).FindElementSafe(By.ClassName("mrd-string-edit__input"))?.GetAttribute("value") ?? GetRow(rowIndex).FindElementSafe(By.CssSelector(".mrd-number-edit input"))?.GetAttribute("value") ??GetRow(rowIndex).FindElementSafe(By.ClassName("dp-inline-mapping__edit-field")).Text.Replace("[","").Replace("]","");
				case MappingType.SelectFromFlow:
					return GetRow(rowIndex).FindElementSafe(By.ClassName("mrd-editable-value")).Text.Replace("[","").Replace("]","");
				case MappingType.ConstantDateAndTime:
					return GetRow(rowIndex).FindElementSafe(By.ClassName("mrd-string-edit__input"))?.GetAttribute("value");
				default:
					break;
			}

			return GetRow(rowIndex).FindElementSafe(By.ClassName("dp-inline-mapping__value")).Text;
		}

		public bool MatchSelectedMappingPathValue(uint rowIndex, MappingType mappingType, string value, int timeout = 10)
		{
			bool result = false;
			// The assignment inside the lambda keeps the last comparison, and that is the value
			// returned once WaitUntil ends.
			WaitUntil(()=>result = GetSelecteMappingPathValue(rowIndex, mappingType) == value, TimeSpan.FromSeconds(timeout));
			return result;
		}

		public void OpenSequentialPicker(uint rowIndex)
		{
			SelectRow(GetRow(rowIndex));
			// Clicks the selected row's inline edit field.
			IWebElement field = SelectedRow.FindElement(By.ClassName("dp-inline-mapping__edit-field"));
			field.Click();
		}

		public void CloseDialog()
		{
			// The Close button is the first dp-button in the dialog whose text, lowercased, equals
			// "close".
			ContainerElement.FindElementsSafe(By.ClassName("dp-button")).FirstOrDefault(s => s.Text.ToLower().Equals("close")).Click();
			IsDialogClosed();
		}

		public void TestInputMappingSelection()
		{
			WebDriverWait webDriverWait = new WebDriverWait(_driver, TimeSpan.FromSeconds(5));
			// Adds a Boolean list row named "FirstRow" that can be null, then maps row 0 as
			// SelectFromFlow.
			AddRow("FirstRow", "Boolean", true, true);
			SetMapping(0, MappingType.SelectFromFlow);

			//Enter name of input node
			WaitableDriver.Until(p =>
			{
				try
				{
					// Both polls swallow exceptions, so a callout or popup that is not ready yet
					// is retried. The two-second pauses separate typing "SecondRow", pressing
					// Enter, and waiting for the designer to reload.
					IWebElement popup = webDriverWait.GetElementByCssSelector(new CalloutLayer().BodyCssSelector, false);
					IWebElement input = popup.FindElement(By.TagName("input"));
					input.SendKeys("SecondRow");
					Thread.Sleep(2000);
					input.SendKeys(Keys.Enter);
					Thread.Sleep(2000);

					DesignerTestHelper.WaitReloading(_driver);
					return true;
				}
				catch
				{
					return false;
				}
			});

			WaitableDriver.Until(p =>
			{
				try
				{
					IWebElement popup = webDriverWait.GetElementByCssSelector(".dp-popup-layer:visible", false);
					webDriverWait.GetElementByCssSelector(popup, "#btnClose:visible", false).Click();
					return true;
				}
				catch
				{
					return false;
				}
			});

			List<IWebElement> rows = GetAllRows().ToList();

			// After the flow selection the dialog is expected to hold exactly three rows.
			FrameworkUnitTestAssertion.Assert(rows.Count == 3, "Error To Edit Input Mapping");
		}

		public bool HasGlobalValidation(string message)
		{
			bool isDisplayed = false;
			DoSafeFromStaling(() => {
				WaitUntil(
				() =>
				{
					// Matches when the .vi-bl-error text contains message as a substring. It polls
					// for up to 10 seconds and returns the last result.
					IWebElement inputDD = WaitableDriver.GetElementByCssSelector(".vi-bl-error", false);
					return isDisplayed = inputDD.Text.Contains(message);
				}
					, TimeSpan.FromSeconds(10));
			});
			return isDisplayed;
		}

		/// <summary>
		/// Creates new item or Pick existing one
		/// if <param name="isCreateNew"> is true </param>, creates new report, otherwise picks existing
		/// </summary>
		public void CreateOrPickSampleSet(string reportName, bool isCreateNew, string dataSourceName = null, string[] dataFields = null)
		{
			//click "create or pick report" btn
			ContainerElement.FindElementSafeWithWait(By.Id("pickReport"), timeout: 10).Click();

			//Either "create" or "pick" dialog
			if (isCreateNew)
			{
				var createDlg = new EitherOrDialog(this, "Create or Pick Report")
					.Create<CreateEntityDialog>("Create New");

				createDlg.SelectTemplate("Report");
				new CreateEntityNameDialog(this, "Create Report") { Name = reportName }.Create();

				// configure report
				var designer = new ReportDesigner(_driver);
				// dataSourceName and dataFields are only required on the create path, and they are
				// checked after the report has already been created and named.
				FrameworkUnitTestAssertion.AssertNotNull(dataSourceName, "Data Source name cannot be null");
				FrameworkUnitTestAssertion.AssertNotNull(dataFields, "Data Fields name cannot be null");

				designer.AddDataSource(dataSourceName);
				designer.AddDataFields(dataFields);
				designer.Header.ClickOnCloseIcon();

				// save it
				new ElementRegistrationDialog(this, "Save Report").Save();
				designer.Header.WaitForSaving();

				//close
				designer.WaitUntilDesignerClosed();
			}
			else
			{
				// The report is found by searching the All tab and clicking the tree node with its
				// exact name.
				var pickDlg = new EitherOrDialog(this, "Create or Pick Report")
					.Pick<PickElementRegistrationDialog>("Pick Existing");

				// pick existing
				pickDlg.All.Search(reportName);
				pickDlg.All.TreeView.Click(reportName);
				pickDlg.Pick();
			}
			//close save report dialog
			WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector("#btnYesDialog", false).Click();
			// Both branches share the #btnYesDialog confirmation and then wait for the spinner to
			// go away.
			WaitUntilSpinnerGone();
		}

		/// <summary>
		/// Checks that input field are present on Data Definition
		/// </summary>
		/// <param name="names"></param>
		public void AssertHasRows(params string[] names)
		{
			// Every name is checked against freshly queried rows. missing stays true once any name
			// is absent, and rowName holds the last missing name, so the message names only that
			// one. With no names, hasRow stays false and the assertion fails.
			bool hasRow = false;
			string rowName = "";
			bool missing = false;
			Array.ForEach(names, name =>
			{
				hasRow = GetAllRows().Any(s => s.FindElementSafe(By.Id("nameInput")).GetAttribute("value").Equals(name));

				if (!hasRow)
				{
					rowName = name;
					missing = true;
				}
			});

			FrameworkUnitTestAssertion.Assert(hasRow && !missing, rowName + " input does not displayed");
		}
	}
}
