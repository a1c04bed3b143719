/*
 * Extends the link array editor for layout entity lists, where item actions are behind hover
 * controls. Moving an item up or down, deleting it and editing it go through controls that appear
 * on hover. Delete and Edit are reached through the "More Actions" button and then a callout menu.
 * It overrides the base remove and edit steps, so the base `Remove`, `RemoveListItems` and
 * `RemoveAllListItems` methods delete through this callout path.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.PageModels.Action;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class LayoutEntityEditor : LinkArrayEditor
    {
        public LayoutEntityEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {}

        public void ClickOnAction(object textOrIndex, LayoutEntityAction entityAction)
        {
            IWebElement item = GetItem(textOrIndex);
            // The up, down and actions controls only appear while the pointer is over the item, so
            // the hover must come before the lookup.
            item.Hover();
            // Any `LayoutEntityAction` value not listed here falls through and clicks nothing.
            switch (entityAction)
            {
                case LayoutEntityAction.MoveUp:
                    item.FindElementSafeWithWait(By.ClassName("dpc-list-item__up")).Click();
                    break;
                case LayoutEntityAction.MoveDown:
                    item.FindElementSafeWithWait(By.ClassName("dpc-list-item__down")).Click();
                    break;
                case LayoutEntityAction.MoreActions:
                    item.FindElementSafeWithWait(By.ClassName("dpc-list-item__actions")).Click();
                    break;
            }
        }

        protected override void ClickOnRemoveLink(IWebElement item)
        {
            IWebElement moreActions = null;
            bool result = false;
            // The hover and the lookup are repeated on every poll, for up to 10 seconds, until the
            // button is clickable. If the wait fails, `result` stays false and the assert below
            // stops the test before `Click` runs.
            WaitUntil(() =>
            {
                item.Hover();
                moreActions = item.FindElementSafeWithWait(By.ClassName("dpc-list-item__actions"));
                return result = (moreActions != null && moreActions.IsClickable());
            }, TimeSpan.FromSeconds(10)); //DD-11660, Layout Entity field not updating. Wait until More Action button is displayed.
            FrameworkUnitTestAssertion.Assert(result, "'More Actions' button is not displayed after hover on the added item.");
            moreActions.Click();
            // Delete is picked from the callout that "More Actions" opens, not from a remove icon
            // on the item.
            new CalloutActionLayer(_driver).ClickOnAction("Delete");
        }

        public override void Edit(object textOrIndex)
        {
            ClickOnAction(textOrIndex, LayoutEntityAction.MoreActions);
            new CalloutActionLayer(_driver).ClickOnAction("Edit");
        }
    }
}
