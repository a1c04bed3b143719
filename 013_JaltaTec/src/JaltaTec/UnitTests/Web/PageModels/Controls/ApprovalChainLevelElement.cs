/*
 * Models a single approval level. The holder element is either the level itself or a wrapper
 * around it. Actions hover the level and then click a button found by class name under the holder,
 * while the status checks poll for the expiration value or the rule. Assignees are handled by a
 * CommonAssigneeList on the same holder.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class ApprovalChainLevelElement : BasePage
    {
        public CommonAssigneeList AssigneeList;

        private readonly IWebElement holder;

        public ApprovalChainLevelElement(BasePage parentPage, IWebElement holder) : base(parentPage)
        {
            // The assignee list is given the parent page, not this level object.
            this.AssigneeList = new CommonAssigneeList(parentPage, holder);
            this.holder = holder;
        }

        private IWebElement GetLevelElement()
        {
            
            // ApprovalLevelsPageElement.GetLevel passes the level element itself, which carries
            // the class. Any other holder is searched for its first descendant that has the class.
            if (this.holder.HasClass(ApprovalLevelsPageElement.APPROVAL_CHAIN_LEVEL_CLASS))
                return this.holder;
            else
                return this.holder.FindElementSafe(By.ClassName(ApprovalLevelsPageElement.APPROVAL_CHAIN_LEVEL_CLASS));
        }

        public ApprovalChainLevelElement MoveUp()
        {
            this.GetLevelElement().Hover();
            // The button is searched under holder rather than under the hovered element; the two
            // are the same element when holder carries the level class.
            this.holder.FindElementSafe(By.ClassName("dpc-approval-level__move-up")).Click();
            return this;
        }

        public ApprovalChainLevelElement MoveDown()
        {
            this.GetLevelElement().Hover();
            this.holder.FindElementSafe(By.ClassName("dpc-approval-level__move-down")).Click();
            return this;
        }

        public void Delete()
        {
            this.GetLevelElement().Hover();
            this.holder.FindElementSafe(By.ClassName("dpc-approval-level__delete")).Click();
        }

        public TimeSpanDialogElement OpenExpirationTimeDialog()
        {
            this.GetLevelElement().Hover();
            this.holder.FindElementSafe(By.ClassName("dpc-approval-level__edit-expiration")).Click();
            // The dialog is created with this level as its page.
            return new TimeSpanDialogElement(this);
        }

        /// <summary>
        /// This is looked up anew on each access, so every read sees the current DOM rather than a
        /// cached element.
        /// </summary>
        IWebElement Expiration => this.holder.FindElementSafe(By.ClassName("dpc-approval-level__expiration-value"));

        public bool HasExpiration(int timeout = 5)
        {
            bool result = false;

            // Each poll stores its outcome in result, and the last stored value is what gets
            // returned. The null check treats a failed lookup as no expiration, and timeout is in
            // seconds, so 5 becomes 5 seconds.
            this.WaitUntil(() => result = this.Expiration != null && this.Expiration.Displayed,
                    timeout: TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Uses an exact text comparison. The expiration element must be present, so call
        /// HasExpiration first.
        /// </summary>
        public bool EqualExpirationTime(string time) => this.Expiration.Text == time;

        IWebElement Rule => this.holder.FindElementSafe(By.ClassName("dpc-approval-level__rule"));

        public bool HasRule(int timeout = 5)
        {
            bool result = false;

            this.WaitUntil(() => result = this.Rule != null && this.Rule.Displayed,
                    timeout: TimeSpan.FromSeconds(timeout));

            return result;
        }

        public ApprovalChainLevelElement AddAssignee(string assignee)
        {
            this.AssigneeList.AddAssignee(assignee);
            return this;
        }

    }
}
