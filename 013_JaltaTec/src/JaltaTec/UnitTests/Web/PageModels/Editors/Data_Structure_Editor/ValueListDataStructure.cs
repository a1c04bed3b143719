using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor
{
	[Description("Encapsulates the full controls of a data structure.")]
	[ExcludeFromCodeCoverage]
	// ReSharper disable once UnusedMember.Global
	internal class ValueListDataStructure : CommonDataStructure
	{
		private WebDriverWait wait;

		public const string VALUE_LIST_VALIDATION_MESSAGE = "Must have at least one list value";

		private IWebElement valueListTextarea = null;
		private IWebElement valueListTextareaHolder = null;
		private IWebElement valueListNameInputBox = null;
		private IWebElement valueList = null;
		private IWebElement editDialog = null;

		public ValueListDataStructure(RemoteWebDriver driver, IWebElement valueList) : base(driver)
		{
			InitializeDataStructureDialog();
			this.valueList = valueList;
			valueListTextarea = valueList.FindElement(By.TagName("textarea"));
			valueListNameInputBox = valueList.FindElement(By.ClassName("value-List-name")).FindElement(By.ClassName("dataStructureInput"));
			EditDataStructureActionName = "Edit Value List";
			valueListTextareaHolder = valueList.FindElement(By.ClassName("dataStructureValueListHolder"));
			wait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
		}

		/// <summary>
		/// returns or sets the 'values' of value list.
		/// </summary>
		[Description("Returns or Sets the 'values' property of value list.")]
		public string[] Values
		{
			get => valueListTextarea.GetAttribute("value")?.Split(new string[]{"\r\n", "\n"}, StringSplitOptions.None);
            set => SetValues(value);
		}

		/// <summary>
		/// Returns or Sets the 'name' property of the value list.
		/// </summary>
		[Description("Returns or Sets the 'name' property of the value list.")]
		public string Name
		{
			get => valueListNameInputBox.GetAttribute("value");
            set
			{
				valueListNameInputBox.Clear();
				valueListNameInputBox.SendKeys(value);
				valueListNameInputBox.SendKeys(Keys.Tab);
			}
		}

		/// <summary>
		/// Returns the Full name of the value list ('Device' or 'Namespace.Device').
		/// </summary>
		[Description("Returns the Full name of the value list ('Device' or 'Namespace.Device').")]
		public string FullName { get; set; }

		/// <summary>
		/// Adds the new members to the existing members list of 'Value List'.
		/// </summary>
		/// <param name="values">New members to be added.</param>
		public void QuickAdd(string[] values)
		{
			WaitUntil(() =>
			{
				valueListTextarea.Click();
				return valueList.FindElement(By.ClassName("valueListRow")).HasClass("ds-active-element");
			}, TimeSpan.FromSeconds(10));
			SetQuickAddValues(new QuickAddInfo() { DataMembersName = values, IsValueList = true });
		}

		/// <summary>
		/// Opens up the Edit dialog of Value List using it's name.
		/// </summary>
		/// <param name="valueListName">Value List's Name which you want to open.</param>
		public void EditValueListByName(string valueListName)
		{
			WebTestsHelper.DoSafeFromStaling(wait, () =>
			{
				GetDataStructureCellByName(valueListName).ContextClick();
				WaitUntilSpinnerGone();
				OpenDataStructureEditDialog();
				editDialog = WebElementHelper.GetDialogByTitle(wait, "Edit Enum Data Type", true);
			});
		}

		/// <summary>
		/// Returns whether the 'Value List' has the given values as member or not.
		/// </summary>
		/// <param name="membersName">Array of the members to check.</param>
		/// <returns>returns whether the 'Value List' has the given values as member or not.</returns>
		public bool HasValues(params string[] membersName)
		{
			var hasMembers = false;

			bool CheckValues()
			{
				// ReSharper disable once LoopCanBeConvertedToQuery
				foreach (var memberName in membersName)
				{
					var propertyGrid = new BasePropertyGrid(this, editDialog);
					var linkArrayEditor = propertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Values");
					hasMembers = linkArrayEditor.HasItem(memberName, 5);
					if (!hasMembers)
					{
						break;
					}
				}

				return hasMembers;
			}

			WaitUntil(CheckValues);
			return hasMembers;
		}

		/// <summary>
		/// Asserts the new values are accessible.
		/// </summary>
		/// <param name="membersName">New Member Names to be checked.</param>
		public void AssertValues(params string[] membersName)
		{
			var hasValues = false;
			WaitUntil(() => hasValues = HasValues(membersName), TimeSpan.FromSeconds(20));
			FrameworkUnitTestAssertion.Assert(hasValues ,"Fail :Unable to add values using 'Quick Add' action for child Value List. Value List does not have any member with names: " + string.Join(",", membersName));
		}

		/// <summary>
		/// Saves the given Datatstructure.
		/// </summary>
		public void Save()
		{
			var saveButton = editDialog.FindElementSafe(By.ClassName("dp-button"));
			if (saveButton == null) throw new FrameworkAssertion("Error: Unable to find save button on 'Edit Enum Data Type' dialog. ");
			saveButton.Click();

			WaitUntil(() =>
			{
				try
				{
					return !editDialog.Displayed;
				}
				catch (Exception)
				{
					return true;
				}
			});
		}

		/// <summary>
		/// Deletes the given data-structure.
		/// </summary>
		public void Delete()
		{
			if (string.IsNullOrEmpty(FullName)) return;
			var userContext = UserContextHolder.GetCurrent();
			var dataSource = DataStructureService.Instance.GetDataStructureByName(userContext, FullName);
			if (dataSource != null) DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(userContext, dataSource.DataTypeNameSpace, dataSource.DataTypeName);
		}

		/// <summary>
		/// checks whether the validation for value list is present or not.
		/// </summary>
		/// <param name="validationMsg">Passing this will check for the specific message.</param>
		/// <returns>returns whether the validation for value list is present or not. </returns>
		public bool HasValidationForListValue(string validationMsg = "")
		{
			return HasValidationWithMessage(valueListTextareaHolder, string.IsNullOrEmpty(validationMsg) ? VALUE_LIST_VALIDATION_MESSAGE : validationMsg);
		}

		/// <summary>
		/// Wait until the validation is removed or disappeared on the primitive value list.
		/// </summary>
		/// <param name="assertMsg">Message to be thrown .</param>
		/// <param name="validationMsg">Passing this will check for the specific message.</param>
		public void HasValidationGoneFromListValue(string assertMsg, string validationMsg = "")
		{
			WaitUntilValidationGone(valueListTextareaHolder, string.IsNullOrEmpty(validationMsg) ? VALUE_LIST_VALIDATION_MESSAGE : validationMsg, assertMsg);
		}

		/// <summary>
		/// Sets the values property of Value list.
		/// </summary>
		/// <param name="values">values to be set.</param>
		private void SetValues(string [] values)
		{
			valueListTextarea.Clear();
			for (var i = 0; i < values.Length; i++)
			{
				valueListTextarea.SendKeys(values[i]);
				valueListTextarea.SendKeys(Keys.Enter);
			}

			valueListTextarea.SendKeys(Keys.Tab);
		}
    }
}
