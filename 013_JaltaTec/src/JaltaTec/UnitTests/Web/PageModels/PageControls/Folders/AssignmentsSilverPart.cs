using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Folders
{
    ///<summary>
    /// Page control representing an Assignment part. URL - non.server/DisplayUser/Assignments?FolderPath=Home,this,assignments
    /// </summary>
    public class AssignmentsSilverPart:BaseSilverPart
    {
        protected override string MainContainerSelector
        {
            get { return ".SP-Content"; }
        }
        public AssignmentsSilverPart(BasePage page, string componentId) : base(page, componentId)
        {

        }

        /// <summary>
        /// Link to the current page
        /// </summary>
        private IWebElement Current => MainContainer.FindElementSafe(By.CssSelector("[id*=hlbCurrent_]"));

        public void ClickOnCurrentLink()
        {
            Current.Click();
        }

        /// <summary>
        /// Link to the all history page
        /// </summary>
        private IWebElement All => MainContainer.FindElementSafe(By.CssSelector("[id*=hlbAll_]"));

        public void ClickOnAllLink()
        {
            All.Click();
        }

        private IWebElement AssignmentList => MainContainer.FindElementSafe(By.CssSelector("[id*=AssignmentList_]"));

        /// <summary>
        /// Find assignment element that contains given text. Avoiding stale element problem by passing container already within re-executed delegate.
        /// </summary>
        private IWebElement GetAssignment(string name)
        {
            IWebElement assingment = null;
            DoSafeFromStaling(() =>
            {
                // Substring match: the first span whose text contains the name wins, so a name
                // that is part of another assignment's name can match that other assignment
                // instead.
                IWebElement found = AssignmentList.FindElementsSafe(By.TagName("span"))
                    .FirstOrDefault(i => i.Text.Contains(name));
                // Stays null when no span matches, which callers treat as not found.
                assingment = found?.FindParent("div");
            });

            return assingment;
        }

        /// <summary>
        /// Check if assignment exists. Avoiding stale element problem by passing container already within re-executed delegate.
        /// </summary>
        public bool HasAssignment(string name, int timeout = 5)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                // The result is reassigned on every poll, so it holds the outcome of the latest
                // check made within the timeout, given in seconds.
                WaitUntil(() => result = GetAssignment(name) != null, TimeSpan.FromSeconds(timeout)); 
            });
            
            return result;
        }

        /// <summary>
        /// Assert assignment is assigned to particular person. Avoiding stale element problem by passing container already within re-executed delegate.
        /// </summary>
        public void AssertAssignmentAssignedTo(string assignmentName, string expectedAssignedTo, string failMessage, int timeout = 10)
        {
            DoSafeFromStaling(() =>
            {
                // The assignee is read from the div next to the assignment's container div and
                // must equal the expected text exactly, case included.
                string assignmentActual = GetAssignment(assignmentName).FindSibling("div").Text;
                FrameworkUnitTestAssertion.Assert(assignmentActual == expectedAssignedTo, failMessage + $" Expected assignment assigned to - '{expectedAssignedTo}' but getting - '{assignmentActual}'");
            });

        }

        public void AssertStyle(string css, string cssValue, string message)
        {
            // Styling is checked on the assignment list element, not on the whole panel.
            AssertCssValue(AssignmentList, css, cssValue, message);
        }
    }
}
