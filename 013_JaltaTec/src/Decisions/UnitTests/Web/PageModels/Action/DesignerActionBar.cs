/*
 * Drives the action buttons in a designer header. It finds visible buttons by their displayed
 * text, clicks them, and opens a button's 'more' menu to reach its sub-actions. Enum values for
 * actions and sub-actions are turned into display names through EnumUtility and compared with the
 * element text. Every sub-action lookup clicks the more icon first, so the sub-action layer is
 * open afterwards. HasSubAction clicks the icon again after checking, while the click methods go
 * on to click the chosen link.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels.Action
{
    public class DesignerActionBar : BaseSubPage
    {
        private readonly IWebElement designerHeader = null;

        public DesignerActionBar(BasePage page, IWebElement designerHeader) : base(page) 
        {
            this.designerHeader = designerHeader;
        }

        /// <summary>
        /// Recomputed on every access, so buttons hidden at that moment are skipped and the list
        /// reflects the current page.
        /// </summary>
        IWebElement[] AllActions
        {
            get
            {
                return designerHeader.FindElementsSafe(By.ClassName("dpc-designer-action__button"))
                        .Where(i => i.Displayed).ToArray();
            }
        }

        IWebElement GetAction(DesignerHeaderAction action)
        {
            // Returns null when no visible button's text equals the enum's name; HasAction relies
            // on that null to report false.
            return AllActions.FirstOrDefault(i => i.Text == EnumUtility.GetName(typeof(DesignerHeaderAction), action));
        }

        public bool HasAction(DesignerHeaderAction action) => GetAction(action) != null;

        public void ClickOnAction(DesignerHeaderAction action)
        {
            GetAction(action).Click();
        }

        IWebElement GetMoreIcon(DesignerHeaderAction action)
        {
            return GetAction(action).FindSibling(".dpc-designer-action__more");
        }

        IWebElement GetSubAction(DesignerHeaderAction action, DesignerHeaderSubAction subAction)
        {
            return GetSubAction(action, EnumUtility.GetName(typeof(DesignerHeaderSubAction), subAction), true);
        }

        /// <summary>
        /// With exactMatch false, any link whose text contains the string matches, and the first
        /// one in page order is returned.
        /// </summary>
        IWebElement GetSubAction(DesignerHeaderAction action, string subaction, bool exactMatch = true)
        {
            GetMoreIcon(action).Click();

            IWebElement subActionLayer = this.FindElementByCss(".dpc-designer-sub-actions");

            // Fails the test if the sub-action layer did not appear after the more icon was
            // clicked.
            FrameworkUnitTestAssertion.Assert(subActionLayer != null && subActionLayer.Displayed, $"Fail: Sub action layer is not displayed after clicking on the more icon of '{action}'.");

            ReadOnlyCollection<IWebElement> all_sub_actions = subActionLayer.FindElementsSafe(By.ClassName("dpc-action-link"));

            if (exactMatch)
                return all_sub_actions.FirstOrDefault(i => i.Text == subaction);
            else
                return all_sub_actions.FirstOrDefault(i => i.Text.Contains(subaction));
        }

        public bool HasSubAction(DesignerHeaderAction action, DesignerHeaderSubAction subAction)
        {
            IWebElement element = GetSubAction(action, subAction);

            var exists = element != null && element.Displayed;

            // Clicks the more icon again, after Displayed has been read, to close the layer that
            // GetSubAction opened.
            GetMoreIcon(action).ActionClick();

            return exists;
        }

        public void ClickOnSubAction(DesignerHeaderAction action, DesignerHeaderSubAction subAction)
        {
            GetSubAction(action, subAction).Click();
        }

        /// <summary>
        /// Uses a contains match, so a partial label selects the first link whose text includes it.
        /// </summary>
        public void ClickOnSubAction(DesignerHeaderAction action, string subAction)
        {
            GetSubAction(action, subAction, false).Click();
        }

    }
}
