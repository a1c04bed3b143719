/*
 * A page model for the case editor component. The constructor finds the top and bottom sections
 * once, so the part must already be rendered when it is built. Later lookups search within those
 * held elements. States are "case-state-steps" elements in the top section, matched by a substring
 * of their visible text. Activities, the add links and the down arrow are found inside the matched
 * state. Structure members and other flows come from the bottom section. The context menu is
 * looked up through WaitableDriver rather than under the part's container.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json.Linq;
using OpenQA.Selenium;
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public class CaseEditorPart : BaseSilverPart
    {
        private IWebElement caseEditorTopPart;
        private IWebElement caseEditorBottomPart;
        protected override string MainContainerSelector => ".case-editor-part";

        /// <summary>
        /// Both sections are queried immediately, and FindElement throws if either class is absent.
        /// </summary>
        public CaseEditorPart(BasePage page, string componentId) : base(page, componentId)
        {   
            caseEditorTopPart = MainContainer.FindElement(By.ClassName("case-editor-part__top"));
            caseEditorBottomPart = MainContainer.FindElement(By.ClassName("case-editor-part__bottom"));
        }
        private IWebElement[] GetAllStates()
        {
           return caseEditorTopPart.FindElements(By.ClassName("case-state-steps")).ToArray();
            
        }

        /// <summary>
        /// Polls for up to five seconds until some state's text contains stateName, and returns the
        /// first match in document order. Matching is by substring, so a search for "Open" also
        /// matches a state whose text contains "Reopen".
        /// </summary>
        private IWebElement GetState(string stateName)
        {
            IWebElement? state = null;
            WaitUntil(() =>
            {
                state = GetAllStates().FirstOrDefault(s => s.Text.Contains(stateName));
                return state != null;
            }, TimeSpan.FromSeconds(5));
                
            return state!;
        }
        private IWebElement GetDownArrowOfState(string stateName)
        {
            return GetState(stateName).FindElement(By.ClassName("case-state__arrow-down"));
           
        }
        /// <summary>
        /// Unlike GetState, this does not wait: it returns the first state containing order in its
        /// text, or null.
        /// </summary>
        private IWebElement GetStateByOrder(string order)
        {
           return GetAllStates().FirstOrDefault(s => s.Text.Contains(order))!;
        }
        //Get correct state by order
        private IWebElement GetTitleTextboxStateByOrder(string order)
        {
            IWebElement title = null;
            //Add state if there is no present one
            if (GetStateByOrder(order) == null)
            {
                ClickOnAddState(); 
                title = GetStateByOrder(order).FindElement(By.TagName("input"));
            }
            else
            {
                title = GetStateByOrder(order).FindElement(By.TagName("input"));
            }
            return title;
        }
        public int StatesCount => GetAllStates().Length;
    /// <summary>
    /// The arrow is revealed by hovering over the state body. The loop then waits up to ten seconds
    /// for it to become displayed before clicking it.
    /// </summary>
    public void ClickOnDownArrowOfState(string stateName)
    {
      IWebElement downArrow = null!;
      IWebElement body = GetState(stateName).FindElementSafe(By.ClassName("case-state__body"));
      body.Hover();
      WaitUntil(() =>
      {
                downArrow = GetDownArrowOfState(stateName);
                return downArrow != null && downArrow.Displayed;
      }, TimeSpan.FromSeconds(10));
      downArrow.Click();
    }
    public bool IsStateDisplayed(string stateName)
        {
            return GetState(stateName).Displayed;
        }

        /// <summary>
        /// True whenever a state containing order exists in the DOM, whether or not it is visible.
        /// </summary>
        public bool IsAddedStateDisplayed(string order)
        {
            bool result = false;
                                       if (GetStateByOrder(order) != null)
                                       {
                                           result = true;
                                       }
                                       return  result;
        }
        public void ClickOnAddState()
        {
            IWebElement addState = caseEditorTopPart.FindElement(By.ClassName("case-state-list__add-state"));
            addState.Click();
        }

        /// <summary>
        /// Each call resolves the input again: first it types the title, then it sends Tab to move
        /// focus out of the field. If no state exists for order, the first call adds one, and the
        /// second call then finds it.
        /// </summary>
        public void SetTitleOfState(string order,string titleName)
        {
           
                GetTitleTextboxStateByOrder(order).SendKeys(titleName);                               
                GetTitleTextboxStateByOrder(order).SendKeys(Keys.Tab);
             
        }
        public void ClickOnAddStateLink(string stateName)
        {
            IWebElement add = GetState(stateName).FindElement(By.ClassName("case-state-steps__add-state"));
            add.Click();            
        }
        private IWebElement? GetContextMenu()
        {
            return WaitableDriver.GetElementByCssSelector(".context-menu");
        }
        private IWebElement[] GetAllContextMenuActions()
        {
          // Reads every action under the current context menu. GetLengthOfAllActions and
          // HasActionPresent both rely on this list.
          return GetContextMenu().FindElementsSafe(By.ClassName("context-menu__action")).ToArray();
        }
        public int GetLengthOfAllActions()
        {
            return GetAllContextMenuActions().Length;
        }      
        public bool HasActionPresent(string actionName)
        {
            // Substring match against each action's text, so a partial action name is enough.
            return GetAllContextMenuActions().FirstOrDefault(s => s.Text.Contains(actionName)) != null;
        }
         public bool IsContextMenuDisplayed()
        {
            // Presence is judged only by whether the driver found a ".context-menu" element, not
            // by its visibility.
            return GetContextMenu() != null;
        }
        public void ClickOnAddActivity(string stateName)
        {
            
            IWebElement add = GetState(stateName).FindElement(By.ClassName("case-state-steps__add-step"));
            add.Click();
        }
        private IWebElement[] GetStateActivitiesElements(string stateName)
        {
            // The activities are the "case-step" elements nested inside the matched state.
            return GetState(stateName).FindElements(By.ClassName("case-step")).ToArray();
        }
        private IWebElement GetStateActivityElement(string stateName, string activityName)
        {
            return GetStateActivitiesElements(stateName).FirstOrDefault(s => s.Text.Contains(activityName))!;
        }
        public bool HasStateActivityPresent(string stateName,string activityName)
        {
            return GetStateActivityElement(stateName, activityName) != null;
        }
        private IWebElement[] GetStructureMemberElements()
        {
            // Data-structure properties live in the bottom section, not in the states area.
            return caseEditorBottomPart.FindElements(By.ClassName("case-data-structure__property")).ToArray();
        }
        private IWebElement GetStructureMemeber(string propertyName)
        {
            return GetStructureMemberElements().FirstOrDefault(s => s.Text.Contains(propertyName))!;
        }
        public bool IsStructureMemeberDisplayed(string propertyName)
        {
            return GetStructureMemeber(propertyName).Displayed;
        }
        private IWebElement[] GetOtherEntitiesElements()
        {
            return caseEditorBottomPart.FindElements(By.ClassName("case-other-flow")).ToArray();
        }
        private IWebElement GetOtherEntityElement(string entityName)
        {
            return GetOtherEntitiesElements().FirstOrDefault(s => s.Text.Contains(entityName))!;
        }
        public bool IsOtherEntityDisplayed(string entityName)
        {
            // Reports whether any "case-other-flow" element in the bottom section contains
            // entityName, without checking visibility.
            return GetOtherEntityElement(entityName)!=null;
        }
    }
}
