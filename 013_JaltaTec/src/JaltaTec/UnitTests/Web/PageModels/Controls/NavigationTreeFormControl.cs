using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class NavigationTree : BaseSubPage
    {
        public TreeView FolderTree = null;
        /// <summary>
        /// The parent element is accepted but not kept.
        /// </summary>
        public NavigationTree(RemoteWebDriver driver, TreeView FolderTree, IWebElement parentElement) : base(driver)
        {
            this.FolderTree = FolderTree;
        }
    }

    public class NavigationTreeFormControl : BaseControl
    {
        IWebElement navigationTreeDiv;
        string navigationTreeDivSelector = ".silver-navigation-tree";
        public TreeView FolderTree = null;
        public NavigationTree NavigationTree = null;

        /// <summary>
        /// Declares that this control's content may overflow its layout.
        /// </summary>
        protected override bool CanOverflow => true;

        public NavigationTreeFormControl(BasePage page, string componentId)
            : base(page, componentId)
        {
            // The tree div is located once here; FolderTree and NavigationTree keep this same
            // element.
            navigationTreeDiv = FindElementByCss(ControlLayoutElement, navigationTreeDivSelector);
            // The tree looks its nodes up again when a re-render leaves them stale.
            FolderTree = new TreeView(_driver, navigationTreeDiv);
            this.NavigationTree = new NavigationTree(this._driver, FolderTree, navigationTreeDiv);
        }

        /// <summary>
        /// Determines whether the focused element lies inside the navigation tree.
        /// </summary>
        /// <param name="timeout">
        /// Time to wait for; 10 seconds when not given.
        /// </param>
        /// <returns>
        /// True / False
        /// </returns>
        public override bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var activeElement = _driver.SwitchTo().ActiveElement();
                // Passes when the focused element or one of its ancestors matches the tree
                // container selector.
                return result = (activeElement.FindParent(navigationTreeDivSelector) != null);
            }, timeout ?? TimeSpan.FromSeconds(10));
            return result;
        }

        /// <summary>
        /// NavigationTreeFormControl.SetFocus
        /// </summary>
        public void SetFocus()
        {
            // Focuses the container div itself rather than any node.
            navigationTreeDiv.Focus();
        }

        /// <summary>
        /// NavigationTreeFormControl.AssertCssStyleOfContainer
        /// </summary>
        /// <param name="css">css to check</param>
        /// <param name="cssValue">values for the style rule</param>
        /// <param name="message">fail message</param>
        public void AssertCssStyleOfContainer(string css, string cssValue, string message)
        {
            AssertCssValue(navigationTreeDiv, css, cssValue, message);
        }

        /// <summary>
        /// NavigationTreeFormControl.AssertCssStyleOfNodeText
        /// </summary>
        /// <param name="css">css to check</param>
        /// <param name="cssValue">values for the style rule</param>
        /// <param name="message">fail message</param>
        public void AssertCssStyleOfNodeText(string nodeName, string css, string cssValue, string message)
        {
            IWebElement node = null;
            FolderTree.PerformActionOnNode(nodeName, (ele) =>
            {
                // Checks the node's first span, where the label text is expected, rather than the
                // node element itself.
                node = ele.FindElementSafe(By.TagName("span"));
                AssertCssValue(node, css, cssValue, message);
            });
        }
    }
}
