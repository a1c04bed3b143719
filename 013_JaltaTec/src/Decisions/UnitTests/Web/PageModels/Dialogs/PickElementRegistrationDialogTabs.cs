/*
 * Page-model helpers for the tabs of a pick-element-registration dialog in Selenium UI tests. All
 * drives the search box and tree, checking which sample elements a search reveals and which
 * empty-result message appears. Recent finds and clicks tiles, clicking the "more" link to load
 * further tiles when a name is not yet shown. Project reuses Recent's tile handling. Each
 * constructor expects basePage to be a PickElementRegistrationDialog and waits for it to finish
 * loading before the tab is used.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
	public class All
	{
		private readonly BasePage basePage;
		private readonly IWebElement pickRegistrationContainer;
		private readonly SearchBox searchBox;
		/// <summary>
		/// Cached tree wrapper. It is rebuilt by the TreeView property whenever it is missing or
		/// stale.
		/// </summary>
		private TreeView treeView;

		/// <summary>
		/// Looked up on each access, so it reflects the tree currently in the container.
		/// </summary>
		private IWebElement TreeContainer => pickRegistrationContainer.FindElementSafe(By.ClassName("dp-pick-registration-tree"));

		public All(BasePage basePage, IWebElement pickRegistrationContainer)
		{
			this.basePage = basePage;
			this.pickRegistrationContainer = pickRegistrationContainer;
			searchBox = new SearchBox(basePage.GetDriver(), pickRegistrationContainer);
			(basePage as PickElementRegistrationDialog).WaitForLoading();
		}

		public void Search(string text)
		{
			// Runs Remove before setting the new text so the previous query does not remain in the
			// box.
			searchBox.Remove();
			searchBox.Text = text;
		}

		/// <summary>
		/// Creates a new TreeView when none exists or the cached one is stale, and stores it for
		/// later reads. This keeps working after a search re-renders the tree.
		/// </summary>
		public TreeView TreeView => treeView == null || treeView.IsStale()
			? treeView = new TreeView(basePage.GetDriver(), TreeContainer, true, true)
			: treeView;

		/// <summary>
		/// Searches each of five fixed sample elements in turn and asserts it is visible only if it
		/// matches entityType. For Form, only "Textbox Form" must appear and the other four must be
		/// hidden. A null or unlisted type leaves every flag false, so all five must be hidden.
		/// </summary>
		public void OnlyExpectedEntityTypeShouldDisplay(ElementType? entityType)
		{
			bool rule = false;
			bool form = false;
			bool flow = false;
			bool report = false;
			bool page = false;
			// Rule maps to the rule sample; every other flag stays false.
			switch (entityType)
			{
				case ElementType.Rule: rule = true;
					break;
				case ElementType.Form: form = true;
					break;
				case ElementType.Flow: flow = true;
					break;
				case ElementType.Report: report = true;
					break;
				case ElementType.Page: page = true;
					break;
			}
			
			// The first search skips Remove. Each later search clears the box first.
			searchBox.Text = "TexboxFlow";
			// Picks the wording of the failure message: when the node should show, a failure reads
			// "is not displayed".
			var partsNot = flow ? " not" : " ";
			FrameworkUnitTestAssertion.Assert(TreeView.IsNodeVisible("TexboxFlow", flow),
				$"Fail: 'TexboxFlow' flow is{partsNot} displayed after searching for 'TexboxFlow' on pick entity dialog of selectElementRegistrationEditor for {entityType}.");
			
			searchBox.Remove();
			searchBox.Text = "Textbox Form";
			partsNot = form ? " not" : " ";
			FrameworkUnitTestAssertion.Assert(TreeView.IsNodeVisible("Textbox Form", form),
				$"Fail: 'Textbox Form' form is{partsNot} displayed after searching for 'Textbox Form' on pick entity dialog of selectElementRegistrationEditor for {entityType}.");

			searchBox.Remove();
			searchBox.Text = "SimpleTextboxRule";
			partsNot = rule ? " not" : " ";
			FrameworkUnitTestAssertion.Assert(TreeView.IsNodeVisible("SimpleTextboxRule", rule),
				$"Fail: 'SimpleTextboxRule' rule is{partsNot} displayed after searching for 'SimpleTextboxRule' on pick entity dialog of selectElementRegistrationEditor for {entityType}.");
			
			searchBox.Remove();
			searchBox.Text = "Simple Account Report";
			partsNot = report ? " not" : " ";
			FrameworkUnitTestAssertion.Assert(TreeView.IsNodeVisible("Simple Account Report", report),
				$"Fail: 'Simple Account Report' report is{partsNot} displayed after searching for 'Simple Account Report' on pick entity dialog of selectElementRegistrationEditor for {entityType}.");
			
			searchBox.Remove();
			searchBox.Text = "PageWithJSControl";
			partsNot = page ? " not" : " ";
			FrameworkUnitTestAssertion.Assert(TreeView.IsNodeVisible("PageWithJSControl", page),
				$"Fail: 'PageWithJSControl' page is{partsNot} displayed after searching for 'PageWithJSControl' on pick entity dialog of selectElementRegistrationEditor for {entityType}.");
		}

		public void AssertNoResultMessageDisplayed(string message)
		{
			(basePage as PickElementRegistrationDialog).WaitForLoading();
			IWebElement noResultElement = null;
			bool result = false;
			// The check stores its outcome in result, so the assertion below uses the last check
			// made within the five-second window. The text must equal message exactly.
			basePage.WaitUntil(() =>
			{
				noResultElement = pickRegistrationContainer.FindElementSafe(By.ClassName("dp-pick-registration-message-box__empty-result"));
				return result = noResultElement != null && noResultElement.Displayed && noResultElement.Text == message;
			}, TimeSpan.FromSeconds(5));
			FrameworkUnitTestAssertion.Assert(result, "Fail: No result message is not displayed when searching for entity which is not present on the 'Create or Pick' dialog.");
		}
		
	}

	public class Recent
	{
		private readonly BasePage basePage;
		private readonly IWebElement pickRegistrationContainer;

		public Recent(BasePage basePage, IWebElement pickRegistrationContainer)
		{
			this.basePage = basePage;
			this.pickRegistrationContainer = pickRegistrationContainer;
			(basePage as PickElementRegistrationDialog).WaitForLoading();
		}

		private IWebElement[] GetAllItems => pickRegistrationContainer.FindElementsSafe(By.ClassName("dp-registration-tiles__item")).ToArray();

		private IWebElement MoreButton => pickRegistrationContainer.FindElementSafe(By.ClassName("dp-registration-tiles__more-text"));

		/// <summary>
		/// On each attempt this looks for a tile whose text equals itemName, guarding the lookup
		/// against stale elements. If no tile matches and a "more" link exists, it clicks the link,
		/// waits for the spinner and returns null for that attempt.
		/// </summary>
		private IWebElement GetItem(string itemName)
		{
			return basePage.GetDriver().GetWaitableDriver(60).UntilWithoutTimeout(_ =>
			{
				IWebElement item = null;
				basePage.DoSafeFromStaling(() => { item = GetAllItems?.FirstOrDefault(s => s.Text.Equals(itemName)); });
				if (item == null && MoreButton != null)
				{
					MoreButton.Click();
					basePage.GetDriver().WaitForSpinner();
				}

				return item;
			});
		}

		public bool HasItem(string name)
		{
			return GetItem(name) != null;
		}

		public void SelectItem(string itemName)
		{
			GetItem(itemName).Click();
		}

		public void SelectItem(int index)
		{
			// The index is zero-based over the tiles loaded so far. No further tiles are loaded
			// here.
			GetAllItems.ElementAtOrDefault(index).Click();
		}

		public bool HasAnyItem()
		{
			return GetAllItems.Length != 0;
		}
	}

	/// <summary>
	/// Uses Recent's tile lookup unchanged. It waits for loading once more after the base
	/// constructor has already waited.
	/// </summary>
	public class Project : Recent
	{
		public Project(BasePage basePage, IWebElement pickRegistrationContainer) : 
		base(basePage, pickRegistrationContainer)
		{
			(basePage as PickElementRegistrationDialog).WaitForLoading();
		}
	}
}
