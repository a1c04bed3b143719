using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.Designers
{
    /// <summary>
    /// Base class for debugger dialog and debugger web part.
    /// <para>  It contains all common Debugger Dialog/Web part methods.</para>
    /// </summary>
    public abstract class BaseDebuggerPage : Dialog
    {
        /// <summary>
        /// Built lazily by DebuggerTree on first use and then reused for the life of this page
        /// object.
        /// </summary>
        private TreeView treeView = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDebuggerPage"/> class.
        /// </summary>
        public BaseDebuggerPage(RemoteWebDriver driver) : base(new DialogParameters() { Driver = driver, ContainerCssSelector = ".debugger-window" })
        { }

        /// <summary>
        /// Debugger container web element.
        /// </summary>
        protected IWebElement DebuggerContainer
        {
            get
            {
                // Looked up again on every access rather than cached, so a re-rendered debugger
                // yields a fresh element instead of a stale one.
                var container = ContainerElement.FindElementSafeWithWait(By.ClassName("debugger-container"));
                return container;
            }
        }

        /// <summary>
        /// Debugger navigation container
        /// </summary>
        protected IWebElement DebuggerNavigation
        {
            get
            {
                var navContainer = DebuggerContainer.FindElementSafeWithWait(By.Id("debugger-navigation"));
                return navContainer;
            }
        }

        /// <summary>
        /// Debugger content container
        /// </summary>
        protected IWebElement DebuggerContent
        {
            get
            {
                var contentContainer = DebuggerContainer.FindElementSafeWithWait(By.Id("debugger-content"));
                return contentContainer;
            }
        }

        /// <summary>
        /// Opens debugger tab...
        /// </summary>
        /// <param name="tabName">Name of the tab.</param>
        protected void OpenDebuggerTab(string tabName)
        {
            // The tab strip can re-render while being read; the whole lookup and click is retried
            // as one unit so a stale tab reference is not reused.
            DoSafeFromStaling(() =>
            {
                var tabs = ContainerElement.FindElements(By.ClassName("tabItem"));
                var tab = tabs.FirstOrDefault(s => s.Text.Equals(tabName, StringComparison.OrdinalIgnoreCase));
                // An unknown tab name is ignored without failing; callers that need the tab must
                // check its content themselves.
                if (tab is null) return;
                tab.Click();
            });
        }

        /// <summary>
        /// Checks the end logical result.
        /// </summary>
        /// <param name="resultToCheck">The result to check.</param>
        public BaseDebuggerPage EnsureLogicalResult(bool resultToCheck)
        {
            // The two outcomes render as different classes, so the wait looks for the class
            // matching the expected result rather than reading text.
            string elementToCheck = resultToCheck ? "text-view-success" : "text-view-failure";
            // Polls for up to 5 seconds and yields false instead of throwing on timeout, letting
            // the assertion below report the mismatch.
            bool isResultMatched = _driver.GetWaitableDriver(5).UntilWithoutTimeout(d =>
            {
                var element = DebuggerContent.FindElementSafe(By.ClassName(elementToCheck));
                return element is not null && element.Displayed;
            });
            // On failure isResultMatched is always false, so the message shows false as the actual
            // value, not the result the debugger displayed.
            FrameworkUnitTestAssertion.Assert(isResultMatched, $"Logical Result does not matched, expected: {resultToCheck} but getting: {isResultMatched}");
            return this;
        }

        /// <summary>
        /// Checks the Rule step evaluation.
        /// </summary>
        /// <param name="conIndex">Index of the rule condition.</param>
        /// <param name="expectedValue"> Expected output of the rule step evalatuation</param>
        public void EnsureRuleStepEval(int conIndex, string expectedValue)
        {
            // Declared outside the wait so the last value read is still available for the failure
            // message after a timeout.
            bool isMatched = false;
            string ruleStepEvalTest = "";
            WaitUntil(() =>
            {
                // conIndex is zero-based; an index past the last condition, or a condition without
                // an evaluation element, yields null and the wait keeps polling.
                ruleStepEvalTest = DebuggerContent.FindElements(By.ClassName("rule-step-text-view"))
                .ElementAtOrDefault(conIndex)
                ?.FindElementSafe(By.ClassName("dpc-rule-step-evaluation"))
                ?.GetAttribute("title"); ;
                // Only the title attribute is compared, after trimming; the comparison is ordinal
                // and case-sensitive.
                if (!string.IsNullOrEmpty(ruleStepEvalTest))
                    isMatched = ruleStepEvalTest.Trim().Equals(expectedValue);
                return isMatched;
            }, TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(isMatched, $"RuleStepEval text does not matched, Expected: {expectedValue} but getting: {ruleStepEvalTest}");
        }

        /// <summary>
        /// Selects the tree node.
        /// </summary>
        /// <param name="nodeName">Name of the node to select.</param>
        /// <param name="sessionIndex">Index of the session in which the node is present.</param>
        public BaseDebuggerPage SelectTreeNode(string nodeName, int sessionIndex = 0)
        {
            DoSafeFromStaling(() =>
            {
                // Retried for up to 5 seconds because tree nodes appear only after the session
                // loads; sessionIndex is zero-based and node names match ignoring case.
                var node = _driver.GetWaitableDriver(5).UntilWithoutTimeout(d =>
                {
                    return DebuggerNavigation.FindElements(By.ClassName("dt-session"))?
                    .ElementAtOrDefault(sessionIndex)?
                    .FindElementsSafe(By.ClassName("dt-label"))?
                    .FirstOrDefault(s => s.Text.Equals(nodeName, StringComparison.OrdinalIgnoreCase));
                });
                // A timeout leaves node null, so this assertion fails before the click would
                // throw.
                FrameworkUnitTestAssertion.AssertNotNull(node, $"Node with name: {nodeName} is not present in debugger tree");
                node.Click();
            });
            return this;
        }

        /// <summary>
        /// Gets the debugger tree.
        /// <para>Note Only gets the first found tree.</para>
        /// </summary>
        /// <returns>TreeView</returns>
        public TreeView DebuggerTree
        {
            get
            {
                // Only the first tree found under the navigation container is wrapped; the
                // instance is not rebuilt if that container is replaced.
                if (treeView is null) treeView = new TreeView(_driver, DebuggerNavigation, false, true);
                return treeView;
            }
        }

        /// <summary>
        /// Wrapper class to Close the debugger
        /// note: Only closes the Dialog, for debugger window close steps see dialog debugger window.
        /// </summary>
        public override void Close()
        {
            // An open notification is cleared first so it does not cover the close control.
            new NotificationBox(this).CheckAndCloseNotification();
            base.Close();

            // Waits for the designer to reload after the dialog closes so the next test action
            // does not hit a page still loading.
            DesignerTestHelper.WaitReloading(_driver);
        }

        /// <summary>
        /// Ensures the output value info.
        /// <para>Assert( ouput == Actual ouput shown in debug UI)</para>
        /// </summary>
        /// <param name="outputValue">The ouput value.</param>
        public BaseDebuggerPage EnsureOutputValueInfo(string outputValue)
        {
            // The holder contains hidden divs and an icon div; the first visible non-icon div
            // holds the value text.
            var actual = DebuggerContent.FindElementSafeWithWait(By.ClassName("logical-result__holder"))
                .FindElements(By.TagName("div")).FirstOrDefault(s => !s.HasClass("hidden") && !s.HasClass("result-icon"));

            // No element matching the filter leaves actual null, and reading Text then throws
            // instead of asserting.
            FrameworkUnitTestAssertion.AssertEqual(actual.Text, outputValue);
            return this;
        }

        /// <summary>
        /// Ensures the error message in the debugger
        /// </summary>
        /// <param name="errorMessage">Expected error message in debugger.</param>
        public void EnsureErrorMessage(string errorMessage)
        {
            string actualMessage = string.Empty;
             bool isMatched = _driver.GetWaitableDriver(5).UntilWithoutTimeout(d =>
            {
                // A missing element yields null and the loop keeps polling; the match is exact and
                // case-sensitive.
                var element = DebuggerContent.FindElementSafeWithWait(By.CssSelector(".dp-error-message .dp-error-message__text"));
                if (element is not null)
                {
                    actualMessage = element.Text;
                    return actualMessage.Equals(errorMessage);
                }
                return false;
            });
            FrameworkUnitTestAssertion.Assert(isMatched, $"Debugger error message does not matched, expected: {errorMessage} but getting: {actualMessage}");
        }

        /// <summary>
        /// Wrapper class to Creates the new session in the debugger.
        /// </summary>
        public DebugDialog CreateNewSession()
        {
            // Session creation is started from the tree's own "Create New Session" entry, and the
            // returned dialog drives the rest.
            DebuggerTree.Click("Create New Session");
            return new DebugDialog(this);
        }
    }
}
