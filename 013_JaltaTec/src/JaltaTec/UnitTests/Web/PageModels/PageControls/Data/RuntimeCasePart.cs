/*
 * Models a runtime case part for Selenium tests. It lists the state elements, finds one by the
 * text it contains, and checks whether that state's header is marked current. It also reports
 * whether the comment box is present.
 */
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class RuntimeCasePart: BaseSilverPart
    {
        protected override string MainContainerSelector => ".runtime-case-part";

        public RuntimeCasePart(BasePage page,string componentId):base(page,componentId){}

        private IWebElement CommentBox()
        {
            return MainContainer.FindElementSafe(By.ClassName("runtime-case-part__comment-box"));
        }

        private IWebElement[] GetRuntimeStateList()
        {
            // This uses the plain FindElements call, unlike the Safe lookups used elsewhere in
            // these page models.
            return MainContainer.FindElements(By.ClassName("runtime-state")).ToArray();
        }
        private IWebElement GetRuntimeState(string stateName)
        {
            IWebElement state = null;
            WaitUntil(() =>
            {
                // The match is by substring, so a name such as "Review" also finds a state whose
                // text is "Review Approved"; the first such state wins.
                state =  GetRuntimeStateList().FirstOrDefault(s => s.Text.Contains(stateName));
                return state != null;
            }, TimeSpan.FromSeconds(30));
            return state;
        }
        public bool IsCommentBoxDisplayed()
        {
            return CommentBox()!=null;
        }
        /// <summary>
        /// Each outer check calls GetRuntimeState, which can itself wait up to 30 seconds, so a
        /// missing state can hold the method well past the given timeout.
        /// </summary>
        public bool IsItCurrentState(string stateName, int timeout = 10)
        {
            bool result = false;
            IWebElement current = null;
            WaitUntil(() =>
            {
                var state = GetRuntimeState(stateName);
                current = state?.FindElementSafe(By.ClassName("runtime-state-header--current"));
                return result = ( current != null && current.Displayed);
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }
        public bool HasRuntimeState(string stateName)
        {
            // A missing state costs the full 30-second wait before false is returned.
            return GetRuntimeState(stateName) != null;
        }
    }
}
