/*
 * Page model for a property grid in browser tests, scoped to one parent element so that every
 * lookup searches only inside it. Editors are found by data-path or data-label attributes and
 * wrapped in typed editor objects. Categories are found by the dpc-editor-category class and
 * opened or closed through their caret icons. Most queries poll through WaitUntil and return the
 * value from the last poll. The Assert methods pass that value to FrameworkUnitTestAssertion with
 * a message naming the expected and actual values. The search box and the global validation area
 * are reached through the same parent element.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid
{
    public class BasePropertyGrid : BaseSubPage
    {
        /// <summary>
        /// Root element for all lookups, set once by either constructor; it can go stale when the
        /// grid leaves the page, which IsPropertyGridClosed and IsStale account for.
        /// </summary>
        private readonly IWebElement propertyGridParent;
        /// <summary>
        /// The value is placed inside single quotes in a CSS attribute selector, so "Name" gives
        /// [data-label='Name']; a value containing a single quote does not form a valid selector.
        /// </summary>
        private By GetDataLabelLocator(string dataLabel) => By.CssSelector($"[data-label='{dataLabel}']");
        private By GetDataPathLocator(string dataPath) => By.CssSelector($"[data-path='{dataPath}']");
        /// <summary>
        /// Created on the first read of Search and reused afterwards.
        /// </summary>
        private JaltaTec.UnitTests.Web.PageModels.Common.SearchBox SearchBox = null;
        #region Constructor Methods
        public BasePropertyGrid(BasePage basePage, IWebElement propertyGridParent) : base(basePage)
        {
            this.propertyGridParent = propertyGridParent;
        }

        public BasePropertyGrid(OpenQA.Selenium.Remote.RemoteWebDriver driver, IWebElement propertyGridParent) : base(driver)
        {
            this.propertyGridParent = propertyGridParent;
        }

        #endregion

        #region BasePropertyGrid Public Methods
        /// <summary>
        /// Builds T through its constructor that takes this grid; Activator throws
        /// MissingMethodException when T has no public constructor accepting it. The editor then
        /// binds itself to the data path.
        /// </summary>
        public T GetEditorByDataPath<T>(string dataPath) where T : BaseEditor
        {
            BaseEditor editor = (BaseEditor)Activator.CreateInstance(typeof(T), new object[] { this });
            editor.InitializeByDataPath(dataPath);
            return (T)editor;
        }
        public T GetEditorByDataLabel<T>(string dataLabel) where T : BaseEditor
        {
            BaseEditor editor = (BaseEditor)Activator.CreateInstance(typeof(T), new object[] { this });
            editor.InitializeByDataLabel(dataLabel);
            return (T)editor;
        }
        /// <summary>
        /// Joins path nodes into a bracketed list, so nodes "Settings","Name" give
        /// "[Settings,Name]". A call with a single string argument binds to the string overload
        /// above, so that value is used as it is, without brackets.
        /// </summary>
        public T GetEditorByDataPath<T>(params string[] nodes) where T : BaseEditor
        {
            BaseEditor editor = (BaseEditor)Activator.CreateInstance(typeof(T), new object[] { this });
            var dataPath = "[" + String.Join(",", nodes) + "]";
            editor.InitializeByDataPath(dataPath);
            return (T)editor;
        }
        /// <summary>
        /// These four lookups search only inside propertyGridParent; the Has methods report
        /// presence and the Get methods return the element.
        /// </summary>
        public bool HasEditorByPath(string dataPath) => propertyGridParent.HasChild(GetDataPathLocator(dataPath));
        public IWebElement GetEditorElementByPath(string dataPath) => propertyGridParent.FindElementSafe(GetDataPathLocator(dataPath));
        public bool HasEditorByDataLabel(string dataLabel) => propertyGridParent.HasChild(GetDataLabelLocator(dataLabel));
        public IWebElement GetEditorElementByDataLabel(string dataLabel) => propertyGridParent.FindElementSafe(GetDataLabelLocator(dataLabel));

        /// <summary>
        /// Returns true if the editor with data path present on screen else returns false.
        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool HasEditorByPathWithWait(string dataPath, int timeout = 5)
        {
            // Holds the outcome of the latest poll, so the method returns the last check made
            // before WaitUntil ended; the && short-circuit skips reading Displayed when the
            // element is absent.
            bool result = false;
            WaitUntil(() => { return result = HasEditorByPath(dataPath) && GetEditorElementByPath(dataPath).Displayed; }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Returns true if the displayed state of the editor with data label matches the expected state, else returns false.
        /// </summary>
        /// <param name="dataLabel"></param>
        /// <param name="timeout"></param>
        /// <param name="expected"></param>
        /// <returns></returns>
        public bool HasEditorByDataLabelWithWait(string dataLabel, int timeout = 5, bool expected = true)
        {
            bool result = false;
            // Passing expected false waits for the editor to be absent or hidden: an absent editor
            // makes actual false, which equals expected, so the poll succeeds and true is
            // returned.
            WaitUntil(() => { var actual = HasEditorByDataLabel(dataLabel) && GetEditorElementByDataLabel(dataLabel).Displayed;
                return result = actual.Equals(expected);
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Returns true if an editable property grid closed otherwise returns false.
        /// </summary>
        public bool IsPropertyGridClosed()
        {
            bool isPropertyGridClosed = false;
            // No TimeSpan is passed, so WaitUntil's default timeout applies.
            WaitUntil(() =>
            {
                try
                {
                    isPropertyGridClosed = propertyGridParent == null || !propertyGridParent.Displayed;
                }
                catch (StaleElementReferenceException)
                {
                    // A stale reference means the grid element has left the DOM, which counts as
                    // closed.
                    isPropertyGridClosed = true;
                }
                return isPropertyGridClosed;
            });
            return isPropertyGridClosed;
        }

		public bool IsStale()
		{
			return propertyGridParent.IsStale();
		}
		#endregion

		#region BasePropertyGrid Category Level Methods

        private IWebElement[] GetAllCategories()
        {
            // A class-name search covers all descendants, so nested categories are included in
            // document order.
            return this.propertyGridParent.FindElementsSafe(By.ClassName("dpc-editor-category")).ToArray();
        }

        /// <summary>
        /// Assert all category with expected order
        /// </summary>
        /// <param name="categoriesName"></param>
        public void AssertCategoriesWithOrder(string[] categoriesName)
        {
            var pass = true;
            var actualCategories = GetAllCategories();
            // A count mismatch fails at once. Otherwise each position must contain the expected
            // name, ignoring case: expected "Input" passes against actual "Inputs (2)", while two
            // swapped categories fail.
            if (categoriesName.Length.Equals(actualCategories.Length))
            {
                for (int i = 0; i < actualCategories.Length; i++)
                {
                    if (!actualCategories[i].Text.ToLower().Contains(categoriesName[i].ToLower()))
                    {
                        pass = false;
                        break;
                    }
                }
            }
            else
            {
                pass = false;
            }
            FrameworkUnitTestAssertion.Assert(pass, $"Categories length or order does not matched on property grid: expected:{String.Join(",", categoriesName)} and getting:{ String.Join(",", actualCategories.Select(s => s.Text))}");
        }

        /// <summary>
        /// Assert title of Node Category
        /// </summary>
        /// <param name="CategoryDataPath"></param>
        /// <param name="expectedHeaderTitle"></param>
        /// <param name="failMessage"></param>
        /// <param name="timeout"></param>
        public void AssertCategoryNodeHeaderTitle(string CategoryDataPath, string expectedHeaderTitle, string failMessage, int timeout = FlowPortalConstants.ADDITIONAL_WAIT_FOR_CONDITION)
        {
            bool result = false;
            string actualTitle = null;
            WaitUntil(() =>
            {
                // Reads the first h3 of the category found by data path and compares it ignoring
                // case; actualTitle keeps the last text read for the failure message.
                actualTitle = GetEditorElementByPath(CategoryDataPath).FindElementSafe(By.TagName("h3")).Text;
                return result = actualTitle.Equals(expectedHeaderTitle, System.StringComparison.OrdinalIgnoreCase);
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected title as '{expectedHeaderTitle}' but getting '{actualTitle}'");
        }

        /// <summary>
        /// Assert the count of child editor under Node Category (open category)
        /// </summary>
        /// <param name="CategoryDataPath"></param>
        /// <param name="expectedCount"></param>
        /// <param name="failMessage"></param>
        /// <param name="timeout"></param>
        public void AssertCountOfChildEditorUnderCategoryNode(string CategoryDataPath, int expectedCount, string failMessage, int timeout = FlowPortalConstants.ADDITIONAL_WAIT_FOR_CONDITION)
        {
            bool result = false;
            List<IWebElement> childNodes = new List<IWebElement>();
            WaitUntil(() =>
            {
                // Cleared on each poll so matches from earlier polls don't pile up. The total is
                // labels plus checkboxes, so 3 labels and 1 checkbox give 4.
                childNodes.Clear();
                childNodes.AddRange(GetEditorElementByPath(CategoryDataPath).FindElementsSafe(By.ClassName("dpc-field-label")).ToList());
                childNodes.AddRange(GetEditorElementByPath(CategoryDataPath).FindElementsSafe(By.ClassName("dpc-editor-checkbox")).ToList());
                return result = childNodes.Count().Equals(expectedCount);
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{expectedCount}' but getting '{childNodes.Count()}'");
        }

        /// <summary>
        /// Returns true if the node is expanded within the timeout, otherwise returns false.
        /// </summary>
        /// <param name="CategoryDataPath"></param>
        /// <param name="timeout"></param>
        /// <returns>true if expaned else false</returns>
        public bool IsCategoryNodeExpanedWithWait(string CategoryDataPath, int timeout = 5)
        {
            bool result = false;
            // Expanded means the category element carries the dpc-editor-category--open class; the
            // collapsed check below polls for the opposite.
            WaitUntil(() => { return result = GetEditorElementByPath(CategoryDataPath).HasClass("dpc-editor-category--open"); }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Returns true if the node is collasped with waiting time 5 second, otherwise returns false.
        /// </summary>
        /// <param name="CategoryDataPath"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool IsCategoryNodeCollapsedWithWait(string CategoryDataPath, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => { return result = !GetEditorElementByPath(CategoryDataPath).HasClass("dpc-editor-category--open"); }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Returns true if property grid has category with given name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool HasCategory(string name, int timeout = 5)
        {
            bool hasCategory = false;
            // Matches by case-insensitive substring, so "General" also matches a category titled
            // "General Settings".
            WaitUntil(() => { return hasCategory = GetAllCategories().FirstOrDefault(s => s.Text.ToLower().Contains(name.ToLower())) != null; }, TimeSpan.FromSeconds(timeout));
            return hasCategory;
        }

        /// <summary>
        /// Expands all categories with the given node names.
        /// </summary>
        /// <param name="nodes"></param>
        public BasePropertyGrid Expand(params string[] nodes) => Expand(nodes, false);

        /// <summary>
        /// Treats nodes as a path: each name is searched among the categories under the one found
        /// for the previous name, starting at the grid root, and each is opened if it is not
        /// already open. Default matching is a case-insensitive substring of the whole category
        /// text, child text included. exactMatch compares the heading text before its first "(",
        /// trimmed, so heading "Inputs (3)" matches "inputs" but not "input".
        /// </summary>
        public BasePropertyGrid Expand(string[] nodes, bool exactMatch = false)
        {
            List<string> processedNodes = new List<string>();
            IWebElement nodeCategory = null;
            var parentCategory = propertyGridParent;

            foreach (var node in nodes)
            {
                processedNodes.Add(node);
                var message = '[' + String.Join(",", nodes) + ']';
                DoSafeFromStaling(() => {
                    WaitUntil(() =>
                    {
                        Func<IWebElement, bool> propMatch = (IWebElement s) => s.Text.ToLower().Contains(node.ToLower());
                        if (exactMatch)
                            propMatch = (IWebElement s) => s.FindElementSafe(By.ClassName("dpc-editor-category__heading")).Text.Split("(").First().Trim().ToLower().Equals(node.ToLower());
                        nodeCategory = parentCategory.FindElements(By.ClassName("dpc-editor-category")).FirstOrDefault(propMatch);
                        // Descends only when a match is found, so a failed poll retries from the
                        // same parent.
                        parentCategory = nodeCategory ?? parentCategory;
                        return nodeCategory != null;
                    }, TimeSpan.FromSeconds(FlowPortalConstants.ADDITIONAL_WAIT_FOR_CONDITION));
                });
                // A node still missing after the wait fails the test, and the message shows the
                // whole requested path.
                FrameworkUnitTestAssertion.AssertNotNull(nodeCategory, $"Fail: '{message}' node category does not found on designer property grid.");
                // The caret is clicked only when the open class is absent, so already-open
                // categories stay open; ScrollTo brings the caret into view before the click.
                if (!nodeCategory.HasClass("dpc-editor-category--open"))
                    FindElementByCss(nodeCategory, ".dpc-editor-category__caret-icon", true).ScrollTo().Click();
            }
            return this;
        }

        public BasePropertyGrid Collapse(string categoryDataPath)
        {
            IWebElement element = GetEditorElementByPath(categoryDataPath);
            // Asserts that the category appears and is displayed within the default five seconds.
            FrameworkUnitTestAssertion.Assert(HasEditorByPathWithWait(categoryDataPath), $"Fail: Node category with data path as '{categoryDataPath}' does not found on property grid.");
            // The collapsed check itself polls up to five seconds, and the caret is clicked only
            // if the category is still open after that.
            if (!IsCategoryNodeCollapsedWithWait(categoryDataPath))
                FindElementByCss(element, ".dpc-editor-category__caret-icon", true).Click();
            return this;
        }
        #endregion

        #region BasePropertyGrid Property Level Methods

        public PropertyGridDialog Edit(string nodeValue)
        {
            // Pop-up editors are searched only within the dpc-property-grid__editors container and
            // matched by case-insensitive substring of their text.
            var grid = propertyGridParent.FindElement(By.ClassName("dpc-property-grid__editors"));
            var nodeElement = grid.FindElements(By.ClassName("dpc-editor-category--popup-editor")).FirstOrDefault(s => s.Text.ToLower().Contains(nodeValue.ToLower()));
            FrameworkUnitTestAssertion.AssertNotNull(nodeElement, $"Fail: '{nodeValue}' pop-up editor does not found on property grid.");
            nodeElement.Hover();
            IWebElement popupEditorLink = null;
            // After the hover, the edit button is polled until it exists and is displayed.
            WaitUntil(() => { popupEditorLink = nodeElement.FindElementSafe(By.ClassName("dpc-editor-category__edit-button")); return popupEditorLink != null && popupEditorLink.Displayed; }, TimeSpan.FromSeconds(FlowPortalConstants.ADDITIONAL_WAIT_FOR_CONDITION));
            FrameworkUnitTestAssertion.AssertNotNull(popupEditorLink, $"Fail: Edit link does not found for the node '{nodeValue}' on property grid.");
            popupEditorLink.Click();
            return new PropertyGridDialog(this, nodeValue, true, true);
        }

        #endregion

        #region BasePropertyGrid Global Validations Level Methods
        /// <summary>
        /// Re-queried on every read, so each poll sees the current DOM.
        /// </summary>
        private IWebElement GlobalValidations => propertyGridParent
            .FindElementSafe(By.ClassName("dpc-property-grid__global-validation"));


        /// <summary>
        /// Requires an li whose text equals expectedValidation exactly, case included. The
        /// null-conditional chain lets a missing container or a missing match count as not found
        /// instead of throwing.
        /// </summary>
        public bool HasGlobalValidation(string expectedValidation, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() =>
            {
                IWebElement validationsElement = GlobalValidations;
                var validations = validationsElement?.FindElementsSafe(By.TagName("li")).ToArray();
                var validation = validations?.FirstOrDefault(i => i.Text == expectedValidation);
                return result = validation is not null && !validation.IsStale() && validation.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void WaitUntilAllGlobalValidationsGone()
        {
            // Polls, with WaitUntil's default timeout, until the global validation container
            // lookup gives null.
            WaitUntil(() => GlobalValidations == null);
        }
        #endregion

        #region BasePropertyGrid Search Level Methods
        public JaltaTec.UnitTests.Web.PageModels.Common.SearchBox Search 
        { 
            get
            {
                // Created once against the grid's parent element and returned on every later read.
                if (SearchBox == null) SearchBox = new JaltaTec.UnitTests.Web.PageModels.Common.SearchBox(_driver, propertyGridParent);
                 return SearchBox;
            } 
        }
        #endregion

        #region BasePropertyGrid Property Sub-Type Action Level Methods
        private IWebElement[] GetAllActions
        {
            // Only displayed links count, in document order, which the count and order assertions
            // below depend on.
            get => this.propertyGridParent
            .FindElementsSafe(By.ClassName("dpc-editor-link"))
            .Where(i => i.Displayed)
            .ToArray();
        }

        public void AssertActionCount(int expectedCount, string failmessage, int timeout = FlowPortalConstants.ADDITIONAL_WAIT_FOR_CONDITION)
        {
            bool result = false;
            int actualCount = 0;
            WaitUntil(() =>
            {
                actualCount = this.GetAllActions.Count();
                return result = actualCount == expectedCount;
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failmessage}, expected '{expectedCount}' but getting '{actualCount}'.");
        }

        /// <summary>
        /// Returns the first displayed action whose text equals the name ignoring case, or null
        /// when none does.
        /// </summary>
        private IWebElement GetAction(string action)
        { return this.GetAllActions.FirstOrDefault(i => i.Text.Equals(action, System.StringComparison.OrdinalIgnoreCase)); }

        public void ClickOnAction(string action)
        {
            GetAction(action).Click();
        }

        public bool HasActionWithWait(string action, int timeout = 2)
        {
            bool result = false;
            // GetAction runs twice per poll, and each call re-queries the links.
            WaitUntil(() => { return result = GetAction(action) != null && GetAction(action).Displayed; }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void AssertActions(string[] expectedActions, string failmessage, int timeout = FlowPortalConstants.ADDITIONAL_WAIT_FOR_CONDITION)
        {
            bool result = false;
            List<string> actualActions = new List<string>();
            WaitUntil(() =>
            {
                actualActions.Clear();
                // SequenceEqual is ordered and case-sensitive, so the same actions in a different
                // order fail.
                actualActions = GetAllActions.Select(t => t.Text).ToList();
                return result = actualActions.SequenceEqual(expectedActions);
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failmessage}, expected : {String.Join(", ", expectedActions)}, but getting : {String.Join(", ", actualActions)}");
        }
        #endregion
    }
}
