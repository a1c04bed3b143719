/*
 * Page model for a merge editor scoped to a parent element. It exposes the rich-text control, the
 * merge tree, the layered merge-tree popup and a splitter, and each is created or located lazily
 * and kept in a field. Element lookups retry for up to 2 seconds, and the merge tree is rebuilt
 * when its element goes stale. Text reads and writes pass through the rich-text control, and
 * AssertUntilTextMatch polls that text until it matches.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
	public class CommonMergeEditor : BasePage
	{
		private BasePage basePage;
		private RichTextControl richTextControl = null;
		private IWebElement splitter = null;
		private MergeTree mergeTree = null;
		private IWebElement mergeEditorContainer = null;
		private IWebElement parentElement = null;
		private IWebElement mergeTreeElement = null;
		private TreeView mergeTreePopup = null;
		public CommonMergeEditor(BasePage page, IWebElement parentElement) : base(page)
		{
			basePage = page;
			this.parentElement = parentElement;
		}

		public RichTextControl RichTextControl
		{
			get
			{
				if (richTextControl == null)
					richTextControl = new RichTextControl(_driver, parentElement);
				return richTextControl;
			}
		}
		private IWebElement Splitter
		{
			get
			{
				// Cached once found; if the 2-second wait ends without a match, the field stays
				// null and the next access searches again.
				if (splitter == null)
				{
					WaitUntil(() =>
					{
						splitter = parentElement.FindElementSafe(By.ClassName("SplitterDragStop"));
						return splitter != null;
					}, TimeSpan.FromSeconds(2));
				}
				return splitter;
			}
		}
		public MergeTree MergeTree
		{
			get
			{
				// The null check short-circuits first, so IsStale is only called once a tree and
				// its element have been set.
				if (mergeTree == null || mergeTreeElement.IsStale())
				{
					WaitUntil(() =>
					{

						mergeTreeElement = parentElement.FindElementSafe(By.Id("MergeTree"));
						mergeTree = mergeTreeElement == null ? null : new MergeTree(basePage, mergeTreeElement);
						// Only built once the element lookup has found the element, so the wait
						// keeps retrying until it is rendered.
						return mergeTree != null;
					}, TimeSpan.FromSeconds(2));
				}

				return mergeTree;
			}
		}

		protected IWebElement MergeEditorContainer
		{
			get
			{
				if (mergeEditorContainer == null)
				{
					WaitUntil(() =>
					{
						mergeEditorContainer = parentElement.FindElementSafe(By.Id("cke_merge_editor"));
						return mergeEditorContainer != null;
					}, TimeSpan.FromSeconds(2));
				}
				return mergeEditorContainer;
			}
		}

		/// <summary>
		/// Searched through the page rather than under parentElement.
		/// </summary>
		private IWebElement LayeredMergeTree => GetElementByCss("#LayeredMergeTree");

		public bool IsMergeTreePopupDisplayed(int timeout = 10)
		{
			bool result = false;
			WaitUntil(() => result = LayeredMergeTree != null && LayeredMergeTree.Displayed, TimeSpan.FromSeconds(timeout));
			return result;
		}
		public TreeView MergeTreePopup
		{
			get
			{
				if (mergeTreePopup == null)
					mergeTreePopup = new TreeView(_driver, GetElementByCss("#LayeredMergeTree"), false, true);
				return mergeTreePopup;
			}
		}

		public string Text
		{
			get => RichTextControl.GetValue();
			set => RichTextControl.SetValue(value);
		}



		public void Focus()
		{
			MergeEditorContainer.Click();
		}

		public void ResizeMergeTree(int offset)
		{
			if (Splitter == null)
				throw new Exception("Splitter element is not found on for Preview Panel.");
			Actions action = new Actions(_driver);
			// Drags horizontally only: a positive offset moves the splitter right by that many
			// pixels and a negative one moves it left.
			action.ClickAndHold(Splitter).DragAndDropToOffset(Splitter, offset, 0).Build().Perform();
		}

		public void AssertUntilTextMatch(string expectedValue, string errorMessage, TimeSpan? wait = null)
		{
			bool result = false;
			DoSafeFromStaling(() =>
			{
				WaitUntil(() => result = Text == expectedValue, wait);
				if (!result)
					throw new FrameworkAssertion("Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + Text);
			});
		}
	}
}
