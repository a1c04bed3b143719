/*
 * Wraps a tree editor control and exposes a TreeView built over its layout element, along with
 * checks on root nodes and styles. Root node comparisons are exact and ordered.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
  
    class SilverTreeEditor : BaseDataControl
    {
        public TreeView TreeView { get; private set; }

        public SilverTreeEditor(BasePage page, string componentId) : base(page, componentId)
        {
            TreeView = new TreeView(_driver, ControlLayoutElement);
        }
        public int ExpandedLevel
        {
            // Counts every ul nested anywhere under the first jstree node, so deeper expansion
            // beneath that node gives a larger number.
            get { return ControlLayoutElement.FindElementsSafe(By.ClassName("jstree-node")).FirstOrDefault().FindElementsSafe(By.TagName("ul")).Count; }
        }

        public bool IsRootNodesMatchedWithWait(TimeSpan? timespan = null, params string[] items)
        {
            WaitUntil(() => IsRootNodesMatched(items), timespan);
            // The check runs again after the wait, so the result reflects the final page state.
            return IsRootNodesMatched(items);

        }

        public bool IsRootNodesMatched(params string[] items)
        {
            var isMatch = false;
            // SequenceEqual needs the same names in the same order.
            isMatch = TreeView.GetRootNodes().ToArray().SequenceEqual(items);
            return isMatch;
        }
        public void AssertCssStyle(string css, string value, string message)
        {
            var controlContainer = ControlLayoutElement.FindElementSafe(By.ClassName("silver-treeeditor"));
            AssertCssValue(controlContainer, css, value, message);
        }
    }
}
