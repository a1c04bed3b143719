using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart.Sections
{
    public class TimelineContent : BaseSubPage
    {
        private readonly FolderTimelineSilverPart folderTimelineSilverPart;
        public TimelineContent(FolderTimelineSilverPart folderTimelineSilverPart) : base(folderTimelineSilverPart)
        {
            this.folderTimelineSilverPart = folderTimelineSilverPart;
        }
        private IWebElement pageHolder;

        public enum ChangeState
        {
            To,
            From
        }

        public enum StickPosition
        {
            Top,
            Bottom
        }

        public IWebElement PageHolder
        {
            get
            {
                // The holder is cached and found again only when it is missing or stale, so a
                // re-render of the timeline does not leave later lookups on a detached node.
                if (pageHolder == null || pageHolder.IsStale())
                {
                    WebTestsHelper.DoSafeFromStaling(WaitableDriver,
                        () => { pageHolder = folderTimelineSilverPart.FolderTimelinePart.FindElementSafe(By.ClassName("ah_page_holder")); });
                }
                return pageHolder;
            }
        }

        public IWebElement Container => PageHolder.FindElementSafe(By.ClassName("ah_container"));
        public IWebElement TopStickyContainer => PageHolder.FindElementSafe(By.ClassName("ah_stuck_top"));

        public IWebElement BottomStickyContainer => PageHolder.FindElementSafe(By.ClassName("ah_stuck_bottom"));

        /// <summary>
        /// Throws, rather than returning false, if PageHolder could not be found and is null.
        /// </summary>
        public bool IsLoaded()
        {
            if (PageHolder.Displayed)
                return true;
            return false;
        }
        
        #region States

        /// <summary>
        /// Returns all state header, example: created,  validated, etc
        /// </summary>
        /// <returns>IWebElement Array</returns>
        IWebElement[] GetAllStateHeaders() => Container.FindElementsSafe(By.ClassName("ah_state_header")).ToArray();
        
        
        /// <summary>
        /// Gets count of all states headers
        /// </summary>
        /// <returns>int</returns>
        public int GetStateHeadersCount()
        {
            return GetAllStateHeaders().Count();
        }

        public int GetStatesCount()
        {
            return GetAllStates().Count();
        }

        /// <summary>
        /// Returns state holder which are sticket at bottom
        /// </summary>
        /// <returns>IWebElement Array</returns>
        IWebElement[] GetAllStatesStuckAtBottom() => PageHolder.FindElementsSafe(By.CssSelector(".ah_stuck_bottom .ah_state_header")).ToArray();

        public int NumberOfStateStucked(StickPosition stickPosition)
        {
            string cssSelctor = ".ah_stuck_top .ah_state_header";
            if (stickPosition == StickPosition.Bottom)
            {
                cssSelctor = ".ah_stuck_bottom .ah_state_header";
            }
            
            // Waits up to 2 seconds for at least one stuck header. It returns 0 after the wait
            // instead of failing when none appear.
            WaitUntil(() => PageHolder.FindElementsSafe(By.CssSelector(cssSelctor)).ToArray().Count() > 0, TimeSpan.FromSeconds(2));

            return PageHolder.FindElementsSafe(By.CssSelector(cssSelctor)).ToArray().Count();
        }

        /// <summary>
        /// Returns state holder which are sticket at top
        /// </summary>
        /// <returns>IWebElement Array</returns>
        IWebElement[] GetAllStatesStuckAtTop() => PageHolder.FindElementsSafe(By.CssSelector(".ah_stuck_top .ah_state_header")).ToArray();
        

        /// <summary>
        /// returns all state elements
        /// </summary>
        /// <returns>IWebElement Array</returns>
        IWebElement[] GetAllStates() => PageHolder.FindElementsSafe(By.ClassName("ah_state")).ToArray();
        
        
        /// <summary>
        /// returns state element by state name 
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        IWebElement GetStateByName(string stateName)
        {
            // Uses plain FindElement, which throws NoSuchElementException when the state is
            // missing instead of returning null.
            return PageHolder.FindElement(By.ClassName("ah_for-state-name-" + stateName.Replace(" ", String.Empty)));
        }
        
        /// <summary>
        /// Gets state name from header state
        /// </summary>
        /// <param name="stateHeader"></param>
        /// <returns></returns>
        string GetStateName(IWebElement stateHeader)
        {
            return stateHeader.GetAttribute("data-state-name");
        }

        /// <summary>
        /// Gets list of state names from all state headers
        /// </summary>
        /// <param name="stateHeaders"></param>
        /// <returns></returns>
        string[] GetAllStateNames(IWebElement[] stateHeaders)
        {
            var names = new List<string>();
            foreach (IWebElement header in stateHeaders)
            {
                names.Add(GetStateName(header));
            }
            return names.ToArray();
        }

        /// <summary>
        /// Verifies whether the state is sticked which will be true if states is either sticked to the top or the bottom
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="stickPosition"></param>
        /// <returns></returns>
        public bool IsStateSticked(string stateName, StickPosition stickPosition)
        {
            // Top reads the top sticky container and Bottom reads the bottom one; the bool passed
            // down is true for bottom.
            if (stickPosition == StickPosition.Top)
            {
                return GetStuckedStateNames(false).Contains(stateName);
            }
            else
            {
                return GetStuckedStateNames(true).Contains(stateName);
            }
        }

        /// <summary>
        /// Get state names which are stuck at top or bottom based on the stickPosition
        /// </summary>
        /// <param name="isBottom"></param>
        /// <returns></returns>
        string[] GetStuckedStateNames(bool isBottom)
        {
            string[] stuckStates = Array.Empty<string>();
            if (isBottom)
                stuckStates = GetAllStateNames(GetAllStatesStuckAtBottom());
            else
                stuckStates = GetAllStateNames(GetAllStatesStuckAtTop());
            return stuckStates;
        }

        #endregion

        #region States Methods

        /// <summary>
        /// Returns all state elements which are completed phase
        /// </summary>
        /// <returns>IWebElement Array</returns>
        IWebElement[] GetCompletedStates() => PageHolder.FindElementsSafe(By.CssSelector(".ah_state.ah_state_completed")).ToArray();
        
        /// <summary>
        /// Returns current state element
        /// </summary>
        /// <returns>IWebElement</returns>
        IWebElement GetCurrentState()
        {
            var current = PageHolder.FindElementSafe(By.CssSelector(".ah_state.ah_state_current"));
            if (current == null)
                throw new Exception("Current State not found");
            return current;
        } 

        /// <summary>
        /// Return state header element by state name
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns>IWebElement</returns>
        IWebElement GetStateHeaderByName(string stateName)
        {
            // The state name is put into the attribute selector without escaping, so a name with a
            // single quote breaks the selector.
            var element = Container.FindElementSafe(By.CssSelector("[data-state-name='"+ stateName +"']"));
            if(element == null)
                throw new Exception("Fail : " + stateName + " Header not found" );
            return element;
        }

        IWebElement GetStickyStateHeaderByName(string stateName, StickPosition stickPosition)
        {
            IWebElement element = null;
            
            if (stickPosition == StickPosition.Top)
            {
                element = TopStickyContainer.FindElementSafe(By.CssSelector("[data-state-name='"+ stateName +"']"));
            }
            else
            {
                element = BottomStickyContainer.FindElementSafe(By.CssSelector("[data-state-name='"+ stateName +"']"));
            }
            
            if(element == null)
                throw new Exception("Fail : " + stateName + " Header not found" );
            return element;
        }

        /// <summary>
        /// html data name convert to converted value,if has spaces between then clubbed them in one
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetConvertedStateDataName(string name)
        {
            return name.Replace(" ", String.Empty);
        }

        /// <summary>
        /// Returns state element from state header name
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="sameStateIndex"></param>
        /// <param name="checkForNull">default is true.Use this to avoid state null throw exceptions.e.g Permission if states are 0 then pass false.default is true</param>
        /// <returns></returns>
        IWebElement GetStateDataByName(string stateName, int sameStateIndex = 0, bool checkForNull = true)
        {
            // Spaces are removed from the name to form the class name, so "In Review" becomes
            // "ah_for-state-name-InReview". sameStateIndex picks among states that have the same
            // name; an index past the end throws even when checkForNull is false.
            var state = Container.FindElementsSafe(By.CssSelector(".ah_for-state-name-"+GetConvertedStateDataName(stateName))).ToArray();
            if (checkForNull)
            {
                if (state.Count() == 0)
                    throw new Exception("No state data found for " + stateName);
            }

            if (checkForNull == false && state.Count() == 0)
                return null;
            return state[sameStateIndex];
        }

        /// <summary>
        /// verifies if state collapsed
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public bool IsStateCollapsed(string stateName)
        {
            // Hidden means collapsed. Returns false after 10 seconds if the state stays displayed.
            // A missing state throws from GetStateByName inside the wait.
            bool isStateCollapsed = false;
            WaitUntil(() =>
            {
                isStateCollapsed = !GetStateByName(stateName).Displayed;
                return isStateCollapsed;
            },TimeSpan.FromSeconds(10));

            return isStateCollapsed;
        }
        
        /// <summary>
        /// verifies if state expanded
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public bool IsStateExpanded(string stateName)
        {
            bool isStateExpanded = false;
            WaitUntil(() => {
                isStateExpanded = GetStateByName(stateName).Displayed;
                return isStateExpanded;
            }, TimeSpan.FromSeconds(10));
            return isStateExpanded;
        }
        
        /// <summary>
        /// after click on all Collapse button page will return true if all states are collapsed
        /// </summary>
        /// <returns></returns>
        public bool IsAllStateCollapsed()
        {
            // With no states on the page, both all-collapsed and all-expanded return true.
            foreach (var state in GetAllStates())
            {
                if (state.Displayed)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// after click on all Expand button page will return true if all states are Expanded
        /// </summary>
        /// <returns></returns>
        public bool IsStatesExpanded()
        {
            foreach (var state in GetAllStates())
            {
                if (!state.Displayed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Click on state header
        /// </summary>
        /// <param name="stateName"></param>
        public void ClickOnStateHeader(string stateName)
        {
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                var header = GetStateHeaderByName(stateName);
                header.Click();
            });
        }
        
        /// <summary>
        /// Scroll to particular state
        /// </summary>
        /// <param name="stateName"></param>
        public void ScrollToStateContent(string stateName)
        {
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                var state = GetStateByName(stateName);
                state.ScrollTo();
            });
        }

        /// <summary>
        /// Try to click on State Header,if clicked then returns true else false
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns>True,False</returns>
        public bool IsStateInView(string stateName, bool isStailSafe = false)
        {
            // The header is looked up outside the stale guard, so a missing header throws instead
            // of returning false. Only the click failure counts as not in view.
            var header = GetStateHeaderByName(stateName);
            try
            {
                if (!isStailSafe)
                {
                    header.Click();
                }
                else
                {
                    // The retry still clicks the same captured element, because it is not looked
                    // up again inside the guard.
                    WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
                    {
                        header.Click();
                    });
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get stuck state name by index based on the stick position passed as the parameter
        /// </summary>
        /// <param name="index"></param>
        /// <param name="stickPosition"></param>
        /// <returns></returns>
        public string GetStuckStateNameByIndex(int index, StickPosition stickPosition)
        {
            if (stickPosition == StickPosition.Top)
            {
                var stickState = GetStuckedStateNames(false);
                // index must be less than the number of stuck headers, or this throws
                // IndexOutOfRangeException.
                return stickState[index];
            }
            else
            {
                var stickState = GetStuckedStateNames(true);
                return stickState[index];
            }
        }

        /// <summary>
        /// Clicks on the state header which is sticked to the stack based on the stick position
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="stickPosition"></param>
        public void ClickOnStickedStateHeader(string stateName, StickPosition stickPosition)
        {
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                var header = GetStickyStateHeaderByName(stateName, stickPosition);
                header.Click(); 
            });
        }

        /// <summary>
        /// Asserts the background color of state header
        /// </summary>
        /// <param name="HeaderName"></param>
        /// <param name="backgroundColor"></param>
        /// <param name="failMessage"></param>
        public void AssertHeaderBackgroundColor(string HeaderName, string backgroundColor, string failMessage)
        {
            var element = GetStateHeaderByName(HeaderName);
            base.AssertCssValue(element,"background-color", backgroundColor,failMessage);
        }

        /// <summary>
        /// Asserts state border color
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="borderColor">state could be expanded/collapsed,get state border color after Expand/Collapse in mind while passing colors</param>
        /// <param name="failMessage"></param>
        public void AssertStateBorderColor(string stateName, string borderColor, string failMessage)
        {
            var element = GetStateDataByName(stateName);
            base.AssertCssValue(element, "border-color",borderColor, failMessage);
        }
        
        /// <summary>
        /// Asserts the state sequence from arrry input
        /// </summary>
        /// <param name="expectedSequence"></param>
        /// <param name="failMessage"></param>
        public void AssertStateSequence(string[] expectedSequence, string failMessage)
        {
            // actualSequence keeps the last read for the failure message. The order must match
            // exactly and the match is case-sensitive.
            string[] actualSequence = null;
            var isStateInSequence = false;
            WaitUntil(() =>
            {
                actualSequence = GetAllStateNames(GetAllStateHeaders());
                isStateInSequence = actualSequence.SequenceEqual(expectedSequence);
                return isStateInSequence;
            },TimeSpan.FromSeconds(10));

            if (!isStateInSequence)
            {
                throw new FrameworkAssertion(failMessage + ", Expected : " + String.Join(", ", expectedSequence) + ", Actual : " + String.Join(", ", actualSequence));
            }
        }
        
        /// <summary>
        /// Asserts the state sequence from arrry input for states stuck on either top or the bottom based on the stick position
        /// </summary>
        /// <param name="expectedSequence"></param>
        /// <param name="failMessage"></param>
        public void AssertStateStuckSequenceWithWait(string[] expectedSequence, string failMessage, bool isBottom, int timeOut = 5)
        {
            // The timeout is in seconds. The lists are read again after the wait, so the assertion
            // uses a fresh read and not the last polled one.
            WaitUntil(() =>
            {
                return GetStuckedStateNames(isBottom).SequenceEqual(expectedSequence);
            }, TimeSpan.FromSeconds(timeOut));
            
            string[] stickStateHeader = GetStuckedStateNames(isBottom);

            if (!stickStateHeader.SequenceEqual(expectedSequence))
            {
                throw new FrameworkAssertion(failMessage + ", Expected : " + String.Join(", ", expectedSequence) + ", Actual : " + String.Join(", ", stickStateHeader));
            }
        }

        #endregion
        #region Substate
        /// <summary>
        /// Substate element based color assertion,like spinner,action assingment label
        /// </summary>
        /// <param name="subStateName"></param>
        /// <param name="borderColor"></param>
        /// <param name="failMessage"></param>
        public void AssertSubStateColor(string subStateName, string borderColor, string failMessage)
        {
            // The colour is read from the first middle-aligned div inside the sub-state, not from
            // the sub-state element itself.
            var element = GetSubStateByName(subStateName).FindElementSafe(By.CssSelector("div[valign='middle']"));
            base.AssertCssValue(element, "border-color",borderColor, failMessage);
        }
        #endregion 
        
        #region All Assertions
        /// <summary>
        /// Assert comments after sorting
        /// </summary>
        /// <param name="expectedComments"></param>
        /// <param name="failMessage"></param>
        public void AssertExpectedComments(string[] expectedComments, string failMessage)
        {
            var result = false;
            var actualComments = GetAllCommentsText();
            // Polls for up to 10 seconds. actualComments keeps the last read for the failure
            // message. The order must match exactly and the match is case-sensitive.
            WaitUntil(() =>
            {
                actualComments = GetAllCommentsText();
                result = actualComments.SequenceEqual(expectedComments);
                return result;
            }, TimeSpan.FromSeconds(10));

            if (!result)
            {
                throw new FrameworkAssertion(failMessage + ", Expected : " + String.Join(", ", expectedComments) + ", Actual : " + String.Join(", ", actualComments));
            }
        }
        /// <summary>
        /// Assert assignment after sorting
        /// </summary>
        /// <param name="expectedAssignment"></param>
        /// <param name="failMessage"></param>
        public void AssertExpectedAssignment(string[] expectedAssignment, string failMessage)
        {
            var actualAssignment = GetAllAssignmentNames();
            // Compared once without waiting, case-insensitively and in page order.
            if (!actualAssignment.SequenceEqual(expectedAssignment,StringComparer.CurrentCultureIgnoreCase))
            {
                throw new FrameworkAssertion(failMessage + ", Expected : " + String.Join(", ", expectedAssignment) + ", Actual : " + String.Join(", ", actualAssignment));
            }
        }
        #endregion
        #region Comments

        /// <summary>
        /// verify whether comment is in current state
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="secondsToWait">added default wait of 10 seconds as slow state loading caused falure</param>
        /// <returns></returns>
        public bool IsCommentInCurrentSate(string comment, int secondsToWait = 10)
        {
            // If there is no current state, returns false at once without waiting.
            var currentState = PageHolder.FindElementSafe(By.CssSelector(".ah_state.ah_state_current"));
            bool isCommentInCurrentSate = false;

            if (currentState != null)
            {
                WaitUntil(() =>
                {
                    try
                    {
                        var commentPanel = GetCommentPanel(currentState);
                        // Returns true when any comment panel's whole text contains the comment,
                        // including panels whose title or author matches.
                        isCommentInCurrentSate = commentPanel.Length > 0
                            ? commentPanel.Any(t => t.Text.Contains(comment))
                            : false;

                        return isCommentInCurrentSate;
                    }
                    catch (StaleElementReferenceException)
                    {
                        // On a stale reference the current state is found again, so the next poll
                        // can see a state that was re-rendered after a transition.
                        currentState =  PageHolder.FindElementSafe(By.CssSelector(".ah_state.ah_state_current"));
                        return false;
                    }
                },
                TimeSpan.FromSeconds(secondsToWait));
            }
            return isCommentInCurrentSate;
        }
      
        /// <summary>
        /// verify whether comment is not in current state
        /// </summary>
        /// <param name="comment"></param>
        public void WaitUntilCommentIsInCurrentState(string comment)
        {
            WaitUntil(() =>
            {
                // Waits until the comment is absent from the current state, despite the method
                // name. The zero-second inner wait makes each check a single immediate read. After
                // 7 seconds it returns without an error either way.
                return IsCommentInCurrentSate(comment, 0) != true;
            }, TimeSpan.FromSeconds(7));
        }
        
        private IWebElement[] GetCommentPanel(IWebElement state)
        {
            return state.FindElementsSafe(By.CssSelector("div[data-type-name='TorveNor.ServiceLayer.Services.Comment.Comment']")).ToArray();
        }

        /// <summary>
        /// Verify whether comment is in past state
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public bool HasCommentInCompletedSate(string comment)
        {
            var pastState = GetCompletedStates();
            if (pastState.Count() > 0)
            {
                foreach (var state in pastState)
                {
                    var commentPanel = GetCommentPanel(state);
                    foreach (var comt in commentPanel)
                    {
                        if (comt.Text.Contains(comment))
                            return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Get All comments text
        /// </summary>
        /// <returns>string Array</returns>
        public string[] GetAllCommentsText()
        {
            var commentPanels = PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name='TorveNor.ServiceLayer.Services.Comment.Comment']")).ToArray();
            var elements = new List<IWebElement>();
            foreach (var comment in commentPanels)
            {
                // Comment panels without an ah_text child are skipped, so the returned list can be
                // shorter than the number of panels.
                var ele = comment.FindElementSafe(By.ClassName("ah_text"));
                if (ele != null)
                {
                    elements.Add(ele); 
                }
            }
            var comments = new List<string>();
            foreach (var element in elements)
            {
                comments.Add(element.Text.Trim());
            }

            return comments.ToArray();
        }
        
        /// <summary>
        /// Gets all Comment containter regardless of state
        /// </summary>
        /// <returns></returns>
        public IWebElement[] GetAllCommentSections()
        {
            return PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name='TorveNor.ServiceLayer.Services.Comment.Comment']")).ToArray();
        }
        
        /// <summary>
        /// Get comment container with complete comment
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        IWebElement GetCommentSection(string comment)
        {
            var commentSections = GetAllCommentSections();
            // A comment is matched by its ftl-comment text; GetCommentSectionViaTitle matches by
            // ah_text. Both need exact text and return the first match, or null.
            return commentSections.FirstOrDefault(i => i.FindElementSafe(By.ClassName("ftl-comment"))?.Text == comment);
        }
        
        /// <summary>
        /// Get comment container with title
        /// </summary>
        /// <param name="commentTitle"></param>
        /// <returns></returns>
        IWebElement GetCommentSectionViaTitle(string commentTitle)
        {
            var commentSections = GetAllCommentSections();
            return commentSections.FirstOrDefault(i => i.FindElementSafe(By.ClassName("ah_text"))?.Text == commentTitle);
        }

        /// <summary>
        /// Checks whether comments section with comment title is shown on the timeline
        /// </summary>
        /// <param name="commentTitle"></param>
        /// <returns></returns>
        public bool HasCommentWithTitle(string commentTitle)
        {
            // Looks the section up twice; if it goes away between the two calls, the second lookup
            // gives null and throws.
            return GetCommentSectionViaTitle(commentTitle) != null && GetCommentSectionViaTitle(commentTitle).Displayed;
        }

        /// <summary>
        /// Gets comment from comment secton via passed commend title
        /// </summary>
        /// <param name="commentTitle"></param>
        /// <returns></returns>
        public string GetCommentTextViaCommentTitle(string commentTitle)
        {
            return GetCommentSectionViaTitle(commentTitle).FindElementSafe(By.ClassName("ftl-comment")).Text;
        }
        
        /// <summary>
        /// Get comment title from comment
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public string GetCommentTitle(string comment)
        {
            // GetCommentSection is matched on the ftl-comment text, and this returns the ah_text
            // title of that section.
            return GetCommentSection(comment).FindElementSafe(By.ClassName("ah_text")).Text;
        }

        /// <summary>
        /// Scrolls to comment via mouse scroller
        /// </summary>
        /// <param name="comment"></param>
        public void ScrollToComment(string comment)
        {
            var commentPanels = GetAllCommentSections();
            if (commentPanels.Count() > 0)
            {
                // Hovers every panel whose text contains the comment, so the last match is the one
                // left under the pointer.
                foreach (var comment1 in commentPanels)
                {
                    if (comment1.Text.Contains(comment))
                    {
                        var action = new Actions(_driver);
                        action.MoveToElement(comment1).Build().Perform();
                    }
                }
            }
        }

        public bool IsCommentInState(string stateName, string commentName, int timeout = 10)
        {
            // The panels are read again on each poll, so later re-renders are picked up.
            var result = false;
            WaitUntil(() =>
            {
                try
                {
                    var commentPanels = GetCommentPanel(GetStateDataByName(stateName));
                    foreach (var commnetPnal in commentPanels)
                    {
                        if (commnetPnal.Text.Contains(commentName))
                            result = true;
                    }
                }
                catch (StaleElementReferenceException)
                {
                    return false;
                }

                return result;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        #endregion
        #region Assignments
        
        /// <summary>
        /// Returns arry of all Assignments names available regadles of states
        /// </summary>
        /// <returns>strings array</returns>
        public string[] GetAllAssignmentNames()
        {
            var assignmentPanels = GetAllAssignmentPanel();
            List<string> nodes = new List<string>();
            if (assignmentPanels.Count() > 0)
            {
                foreach (var nod in assignmentPanels)
                {
                    // A panel without a highlight element throws a null reference here.
                    nodes.Add(nod.FindElementSafe(By.ClassName("ah_text_highlight")).Text.Trim());
                }
            }
            return nodes.ToArray();
        }

        public int GetTotalNumberOfAssignmentsVisible()
        {
            return GetAllAssignmentPanel().Count();
        }

        /// <summary>
        /// returns all assignment elements
        /// </summary>
        /// <returns></returns>
        IWebElement[] GetAllAssignmentPanel()
        {
            return PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name='TorveNor.ServiceLayer.Services.Assignments.Assignment']"))
                .ToArray();
        }

        /// <summary>
        /// returns all assignment elements from current state only 
        /// </summary>
        /// <returns></returns>
        IWebElement[] GetAllAssignmentFromCurrentState()
        {
            var currentState = GetCurrentState().FindElementsSafe(By.CssSelector("[data-type-name='TorveNor.ServiceLayer.Services.Assignments.Assignment']")).ToArray();
            if (currentState.Count() == 0)
                throw new Exception("No Assignment Found on Current State");
            return currentState;
        }
        
        /// <summary>
        /// returns assignment element from assignment name
        /// </summary>
        /// <param name="assignmentName"></param>
        /// <returns></returns>
        /// status - optional
        IWebElement GetAssignment(string assignmentName, bool OnlyFromCurrentState, string status = "Current")
        {
            // In the wait, the last matching panel wins on each pass, and the wait ends only when
            // that panel is displayed and not stale. After 8 seconds the last candidate is
            // returned even if it is hidden, so callers see null only when nothing matched.
            IWebElement assignmentPanel = null;
            WaitUntil(() =>
            {
                if (OnlyFromCurrentState)
                {
                    // GetAllAssignmentFromCurrentState throws when the current state has no
                    // assignments, and GetCurrentState throws when there is no current state. Both
                    // happen inside the wait lambda.
                    IWebElement[] assignmentPanels2 = GetAllAssignmentFromCurrentState();
                    foreach (var nod in assignmentPanels2)
                    {
                        // Matches by substring on both the name and "(status)". For example, a
                        // name "Review" with status "Current" matches highlight text such as
                        // "Review Draft (Current)".
                        if (nod.FindElementSafe(By.ClassName("ah_text_highlight")).Text.Trim().Contains(assignmentName))
                        {
                            if (nod.FindElementSafe(By.ClassName("ah_text_highlight")).Text.Trim()
                                .Contains("(" + status + ")"))
                            {
                                assignmentPanel = nod;
                            }
                        }
                    }
                }
                else
                {
                    // Without the current-state filter the status argument is ignored, so
                    // IsAssignmentCompleted checks the status of the found panel itself.
                    IWebElement[] assignmentPanels = GetAllAssignmentPanel();
                    if (assignmentPanels.Count() > 0)
                    {
                        foreach (var assignm in assignmentPanels)
                        {
                            if (assignm.FindElementSafe(By.ClassName("ah_text_highlight")).Text.Trim()
                                .Contains(assignmentName))
                            {
                                assignmentPanel = assignm;
                            }
                        }
                    }
                }

                return assignmentPanel != null && !assignmentPanel.IsStale() && assignmentPanel.Displayed;
            }, TimeSpan.FromSeconds(8));
            return assignmentPanel;
        }

        /// <summary>
        /// This overload needs the exact highlight text. Callers append " (Current)" or "
        /// (Completed)" to the name, for example "Approve (Current)". A missing state gives null
        /// rather than an exception, because checkForNull is false.
        /// </summary>
        IWebElement GetAssignment(string stateName, string assignmentName)
        {
            IWebElement assignmentPanel = null;
            var stateData = GetStateDataByName(stateName, 0, false);
            if (stateData != null)
            {
                // Matches any data-type-name containing "Assignment", which is broader than the
                // full type name used by GetAllAssignmentPanel.
                var elements = stateData.FindElementsSafe(By.CssSelector("div[data-type-name*='Assignment']")).ToArray();
                if (elements.Count() > 0)
                {
                    foreach (var assignm in elements)
                    {
                        if (assignm.FindElementSafe(By.ClassName("ah_text_highlight")).Text == assignmentName)
                            assignmentPanel = assignm;
                    }
                }
            }

            return assignmentPanel;
        }

        /// <summary>
        /// Click on Mark complete button
        /// </summary>
        /// <param name="assignmentName"></param>
        /// <param name="onlyFromCurrentSate"></param>
        public void ClickOnMarkAssignmentComplete(string assignmentName, bool onlyFromCurrentSate)
        {
            var assignment = GetAssignment(assignmentName, onlyFromCurrentSate);
            if (assignment == null)
                throw new Exception("Assignment with name '" + assignmentName + "' is not found");
            // The link text is matched by partial, case-sensitive link text as rendered, in upper
            // case.
            var action = assignment.FindElementSafe(By.PartialLinkText("MARK COMPLETE"));
            if (action == null)
                throw new Exception("Mark Complete Button not found For assignment :" + assignmentName);
            action.Click();
        }

        /// <summary>
        /// Open any action of assignment or comments
        /// </summary>
        /// <param name="text"></param>
        /// <param name="actionName"></param>
        /// <param name="onlyFromCurrentSate">Only the current state's assignments (the default); false for a completed one.</param>
        /// <param name="isComment"></param>
        public void OpenAction(string text, string actionName, bool onlyFromCurrentSate = true, bool isComment = false)
        {
            IWebElement nodeContainer = null;
            if (isComment)
                nodeContainer = GetCommentSection(text);
            else
                nodeContainer = GetAssignment(text, onlyFromCurrentSate);
            if (nodeContainer == null)
                throw new Exception("Not getting any assignment or comment node which contains " + text + " text.");
            nodeContainer.ScrollTo();
            
            IWebElement actionButton = null;
            
            // The stale guard wraps the whole wait, so a stale reference restarts the search and
            // may click again. nodeContainer was resolved once, outside the guard, and is not
            // looked up again.
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                WaitUntil(() =>
                {
                    var elements = nodeContainer.FindElementsSafe(By.ClassName("ah-action-btn"));
                    actionButton = elements.FirstOrDefault(t => t.Text.Equals(actionName, StringComparison.OrdinalIgnoreCase));
                    bool actionFound = actionButton != null && actionButton.Displayed;
                    if (actionFound)
                    {
                        // Scrolls into view and waits for the spinner before clicking, because the
                        // click can fail or be swallowed while the button is off-screen or
                        // covered. The dialog wait after the click runs before the wait loop
                        // checks again.
                        actionButton.ScrollTo();
                        WaitUntilSpinnerGone();
                        actionButton.Click();
                        WaitForAssignmentDialog();
                    }
                    return actionFound;
                }, TimeSpan.FromSeconds(10));
            });
            // Reaching this point with a button that is found but never displayed does not throw,
            // because the check only tests for null.
            if (actionButton == null)
                throw new Exception(actionName + " action is not found for node containing text as" + text);
        }

        public void WaitForAssignmentDialog()
        {
            WaitUntil(() =>
            {
                var dialog = _driver.FindElementSafe(By.ClassName("dp-form-dialog"));
                return dialog != null && dialog.Displayed;
            }, TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Assert assignment is completed or not
        /// </summary>
        /// <param name="assignmentName"></param>
        /// <param name="onlyFromCurrentSate"></param>
        /// <returns></returns>
        public bool IsAssignmentCompleted(string assignmentName, bool onlyFromCurrentSate)
        {
            var element = GetAssignment(assignmentName, onlyFromCurrentSate, "Completed");
            if (element?.FindElementSafe(By.ClassName("ah_text_highlight"))?.Text.Trim().Contains("(Completed)") == true)
                return true;
            return false;
        }

        public bool HasAssignment(string assignmentName, bool onlyFromCurrentSate = true)
        {
            return GetAssignment(assignmentName, onlyFromCurrentSate) != null;
        }

        public bool HasAssignment(string stateName, string assignmentName, bool isCurrentAssignment = true)
        {
            if (isCurrentAssignment)
            {
                var assignmentPanel = GetAssignment(stateName, assignmentName + " (Current)");
                return assignmentPanel != null && assignmentPanel.Displayed;
            }

            var completedAssignment = GetAssignment(stateName, assignmentName + " (Completed)");
            return completedAssignment != null && completedAssignment.Displayed;
        }
        public bool HasAssignmentWithWait(string stateName, string assignmentName, bool isCurrentAssignment, int timeOut = 10)
        {
            bool result = false;
            // The assignment inside the lambda also decides when the wait ends; the last polled
            // value is returned after the timeout.
            WaitUntil(() => result = HasAssignment(stateName, assignmentName, isCurrentAssignment), TimeSpan.FromSeconds(timeOut));
            return result;
        }
        public bool HasAssignmentAssignTo(string assignmentName, string assignTo, bool onlyFromCurrentSate = true)
        {
            var assignmentPanel = GetAssignment(assignmentName, onlyFromCurrentSate);
            if (assignmentPanel != null)
            {
                // The assignee is found among all highlight texts of the panel by exact match. The
                // first of these texts is the assignment title itself.
                var assignToElement = assignmentPanel.FindElementsSafe(By.ClassName("ah_text_highlight")).FirstOrDefault(ele => ele.Text == assignTo);
                return assignToElement != null && assignmentPanel.Displayed;
            }
            return false;
        }

        private IWebElement GetAssignmentAuthorElement(string stateName, string assignmentName,bool isCurrentAssignment = true)
        {
            IWebElement assignmentPanel = null;
            if (isCurrentAssignment)
                assignmentPanel = GetAssignment(stateName, assignmentName + " (Current)");
            else
                assignmentPanel = GetAssignment(stateName, assignmentName + " (Completed)");
            // A null panel throws here when the named assignment is not in the state.
            return assignmentPanel.FindElementSafe(By.ClassName("ah_initials-gray"));
        }

        public void HoverOnAssignmentAuthor(string stateName, string assignmentName, bool isCurrentAssignment= true)
        {
            GetAssignmentAuthorElement(stateName, assignmentName,isCurrentAssignment).Hover();
        }

        public SuggestionTooltip SuggestionTooltip => new SuggestionTooltip(folderTimelineSilverPart);

        /// <summary>
        /// NOTE THAT THIS  APPEARS ON THE PARENT ELEMENT AND NOT THE CHILD ELEMENT OF ASSIGNMENT. Use SuggectionTooltip class to get the uitooltip
        /// </summary>
        /// <returns></returns>
        public bool HasToolTipDisplayed(int timeout = 10)
        {
            bool isDisplayed = false;
            // The tooltip is looked up twice per poll. It is read from SuggestionTooltip, which is
            // built from the parent part, not from the assignment element.
            WaitUntil(() => isDisplayed = SuggestionTooltip.GetUIToolTip() != null && SuggestionTooltip.GetUIToolTip().Displayed, TimeSpan.FromSeconds(timeout));
            return isDisplayed;
        }
        
        /// <summary>
        /// asserts tooltip text with expected text after hover
        /// </summary>
        /// <param name="expectedText"></param>
        /// <param name="failMessage"></param>
        public void AssertToolTipText(string expectedText, string failMessage, int timeout = 10)
        {
            string tooltipText = null;
            bool HasMatch = false;
            WaitUntil(() =>
            {
                tooltipText = SuggestionTooltip.GetUIToolTip().Text;
                // Requires an exact, case-sensitive match. A missing tooltip throws inside the
                // wait.
                return HasMatch = tooltipText.Equals(expectedText);
            }, TimeSpan.FromSeconds(timeout));
            if (!HasMatch)
                throw new Exception(failMessage + " expected '" + expectedText + "' getting '" + tooltipText + "' .");
        }
        #endregion
        #region sub state
        IWebElement[] SubStatesFromState(string stateName)
        {
            // Like GetStateByName, spaces are removed from the state name to form the class name.
            return PageHolder.FindElementsSafe(By.CssSelector(".ah_for-state-name-" + GetConvertedStateDataName(stateName) + " [data-type-name='TorveNor.ServiceLayer.Services.Folder.FolderState']")).ToArray();
        }

        /// <summary>
        /// checks weather state having substate or not
        /// note this method is for give any substate inside one state.it will not substate from last position
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public bool StateHasSubstate(string stateName)
        {
            return SubStatesFromState(stateName).Count() > 0;
        }

        /// <summary>
        /// Check weather any substate inside one state Is displayed or not
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="condition">default True if false will assert substate should be not be in view</param>
        /// <returns></returns>
        public bool StateHasSubstateDisplyed(string stateName, bool condition = true)
        {
            // With condition true, returns true as soon as any sub-state becomes displayed within
            // 2 seconds. With condition false, it returns false when a sub-state is hidden. If
            // every sub-state stays displayed, or there are none, it also returns false, so false
            // alone does not tell the two cases apart.
            IWebElement[] subStates = SubStatesFromState(stateName);
            if (subStates.Count() > 0)
            {
                foreach (var item in subStates)
                {
                    if (condition)
                    {
                        WaitUntil(() =>
                        {
                            return item.Displayed;
                        }, TimeSpan.FromSeconds(2));
                        if (item.Displayed)
                            return true;
                    }
                    else
                    {
                        WaitUntil(() =>
                        {
                            return !item.Displayed;
                        }, TimeSpan.FromSeconds(2));
                        if (!item.Displayed)
                            return false;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// checks weather state having sub state with input,create sub state based on state name here
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="subStateName"></param>
        /// <returns></returns>
        public bool StateHasSubstate(string stateName, string subStateName)
        {
            IWebElement[] subStates = SubStatesFromState(stateName);
            if (subStates.Count() > 0)
            {
                foreach (var name in subStates)
                {
                    // Unlike GetSubStateByName, this compares the trimmed highlight text for exact
                    // equality.
                    if (name.FindElementSafe(By.ClassName("ah_text_highlight")).Text.Trim() == subStateName)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        IWebElement GetSubStateByName(string subStateName)
        {
            IWebElement subState = null;
            
            var elements = PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name='TorveNor.ServiceLayer.Services.Folder.FolderState']"));
            var subStates = elements.ToArray();
            if (subStates.Count() == 0)
                throw new Exception("No any sub state found");
            // The last sub-state whose full text contains the name wins, so a name that is part of
            // a longer one can select the wrong sub-state.
            foreach (var sub in subStates)
            {
                if (sub.Text.Contains(subStateName))
                    subState = sub;
            }
            if (subState == null)
                throw new Exception("Sub state with name '"+subStateName+"' not found");
            return subState;
        }
        #endregion
        #region Permission

        /// <summary>
        /// Gets account permission by state,If multiple states with same account permission added,pass sameStateindex to disntinguish
        /// </summary>
        /// <param name="state"></param>
        /// <param name="accountName"></param>
        /// <param name="sameStateIndex"></param>
        /// <returns></returns>
        IWebElement GetAccountPermissionByState(string state, string accountName, int sameStateIndex = 0)
        {
            // The account is matched by "/name" anywhere in data-entity-id, so one account name
            // that ends another, such as "min" in ".../admin", can match the wrong entry.
            IWebElement accountPermission = GetStateDataByName(state, sameStateIndex).FindElementSafe(By.CssSelector("div[data-entity-id*='/" + accountName + "'][data-type-name*='AccountFolderAccessRight']"));
            return accountPermission;
        }
        
        /// <summary>
        /// Checks wheather any state has Account Permission
        /// </summary>
        /// <param name="state"></param>
        /// <param name="accountName"></param>
        /// <returns></returns>
        public bool HasAccountPermissionByState(string state, string accountName, int sameStateIndex = 0)
        {
            IWebElement accountPermission = null;
            WaitUntil(() =>
            {
                 // GetStateDataByName throws when the state is missing, and the failure comes
                 // through this wait rather than returning false.
                 accountPermission= GetAccountPermissionByState(state, accountName, sameStateIndex);
                 return accountPermission != null;
            },
            TimeSpan.FromSeconds(10));
            // Returns false only when the permission was never found within 10 seconds; otherwise
            // the result depends on Displayed at the moment of return.
            return accountPermission != null? accountPermission.Displayed : false;
        }
        #endregion
        #region Non Sequence state

        /// <summary>
        /// returns all non sequential state displayed on timeline from state name
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        string[] GetNonSequenceStatesByStateName(string stateName)
        {
            var nonSequencesStates = GetStateDataByName(stateName)
                .FindElementsSafe(By.ClassName("ah-nonseq-state")).ToArray();
            if (nonSequencesStates.Count() == 0)
                throw new Exception("No non-sequential states found for "+ stateName + " state");
            var state = new List<string>();
            foreach (var item in nonSequencesStates)
            {
                state.Add(item.Text.Trim());
            }
            return state.ToArray();
        }

        /// <summary>
        /// Assert non sequency state before or after any state
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="index"></param>
        /// <param name="nonSequentialState"></param>
        /// <param name="change"></param>
        /// <param name="failMessage"></param>
        public void AssertNonSequentialState(string stateName, int index, string nonSequentialState, ChangeState change, string failMessage)
        {
            // Throws when the state has no non-sequential entries, so this assertion can never
            // pass on an empty state.
            var state = GetNonSequenceStatesByStateName(stateName);
            string actualState = string.Empty;
            // The expected entry text is built as "State changed From X" or "State changed To X",
            // to match the text of the timeline entry exactly.
            if (change == ChangeState.From)
            {
                actualState = "State changed From " + nonSequentialState;
            }
            else
            {
                actualState = "State changed To " + nonSequentialState;
            }

            // The fail message reports the on-page entry as "Expected" and the built text as
            // "Actual". index must be within the non-sequential entries, or the array access
            // throws before any assertion.
            if (state[index] != actualState)
            {
                throw new FrameworkAssertion(failMessage + ", Expected : " + state[index] + ", Actual : " + actualState);
            }
        }
        #endregion
        #region Filter

        public bool AssertIconForEntitesInsideState(Filters filter)
        {
            IWebElement element = null;
            if (filter == Filters.Comment)
            {
                 element = Container.FindElementSafe(By.CssSelector("[data-type-name*='Comment'] .ah-icon"));
                 // FindElementSafe may return null when no entity of this type is in the
                 // container; HasClass is then called on that result.
                 return element.HasClass("ah_message");
            }
            else if (filter == Filters.Info)
            {
                element = Container.FindElementSafe(By.CssSelector("[data-type-name*='FolderState'] .ah-icon"));
                return element.HasClass("ah_info");
            }
            else if (filter == Filters.Assignment)
            {
                element = Container.FindElementSafe(By.CssSelector("[data-type-name*='Assignment'] .ah-icon"));
                return element.HasClass("ah_assignment");
            }
            else if (filter == Filters.Data)
            {
                // For Data and Files the selector matches on an empty attribute substring and the
                // class check uses an empty name, so the result rests only on what HasClass does
                // with those values.
                element = Container.FindElementSafe(By.CssSelector("[data-type-name*=''] .ah-icon"));
                return element.HasClass("");
            }
            else if (filter == Filters.Files)
            {
                element = Container.FindElementSafe(By.CssSelector("[data-type-name*=''] .ah-icon"));
                return element.HasClass("");
            }
            return false;
        }
        
        /// <summary>
        /// Checks weather Filter Applied or not,if No content found it will return True
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public bool IsFilterApplied(Filters filters)
        {
            IWebElement[] element = GetAllContentByType(filters);
            // No matching content counts as filtered. A single hidden element is enough to return
            // true; all elements must be displayed to return false.
            if (element != null && element.Count() == 0)
                return true;
            // GetAllContentByType returns null for filters it does not map, such as Data, and this
            // loop then throws.
            foreach (var ele in element)
            {
                if (!ele.Displayed)
                    return true;
            }
            return false;
        }

        IWebElement[] GetAllContentByType(Filters filters)
        {
            if(filters == Filters.Comment)
                return PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name*='Comment']")).ToArray();
            else if (filters == Filters.Info)
                return PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name*='FolderState']")).ToArray();
            else if (filters == Filters.Assignment)
                return PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name*='Assignment']")).ToArray();
            else if (filters == Filters.Files)
                return PageHolder.FindElementsSafe(By.CssSelector("div[data-type-name*='Document']")).ToArray();
            return null;
        }
        #endregion

        #region Content Count

        /// <summary>
        /// is content count displayed for any states
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public bool IsContentCountDisplayedForState(string stateName)
        {
            var element = (GetStateHeaderByName(stateName)).FindElementSafe(By.ClassName("ah_state_items_count"));
            // Throws when the header has no count element, rather than returning false.
            return element.Displayed;
        }

        /// <summary>
        /// Verifies content count is proper for state
        /// </summary>
        /// <param name="stateName"></param>
        /// <param name="count"></param>
        public void AssertContentCountForState(string stateName, int count)
        {
            var element = (GetStateHeaderByName(stateName)).FindElementSafe(By.ClassName("ah_state_items_count"));
            // The count must appear in parentheses, for example 3 must show as "(3)".
            if (element.Text.Trim() != $"({count})")
                throw new FrameworkAssertion($"State '{stateName}' does not have proper content count, Expected : ({count}), Actual : {element.Text.Trim()}");
        }
        #endregion

        #region Time
        /// <summary>
        /// Verified whether timegap is visible or not for state header
        /// </summary>
        /// <returns>True/False</returns>
        public bool IsTimeStampVisibleforStateHeader()
        {
            var element = GetAllStateHeaders().FirstOrDefault()?.FindElementSafe(By.TagName("time"));
            return IsTimeVisible(element);
        }

        /// <summary>
        /// Treats a timestamp as visible when its text is not a bare short date. If the text fails
        /// to parse, value stays DateTime.MinValue, so any non-empty text that is not that date
        /// counts as visible. A time text of "3 hours ago" fails to parse and returns true, while
        /// text equal to the short date string of the parsed value returns false. This depends on
        /// the current culture's date format.
        /// </summary>
        private bool IsTimeVisible(IWebElement time)
        {
            // A null element throws here. IsTimeStampVisibleforStateHeader passes null when there
            // are no state headers or the first header has no time tag.
            string timeText = time.Text.Trim();
            DateTime value;
            // The return value of TryParse is ignored on purpose. Failure leaves value at its
            // default, and the comparison below decides the result.
            DateTime.TryParse(time.Text.Trim(), out value);
            return timeText.Length > 0 && value.ToShortDateString() != timeText;
        }

        /// <summary>
        /// Verifed whether timegap is visible or not for substate
        /// </summary>
        /// <param name="subState"></param>
        /// <returns></returns>
        public bool IsTimeStampVisiblwForSubState(string subState)
        {
            var element = GetSubStateByName(subState).FindElementSafe(By.TagName("time"));
            return IsTimeVisible(element);
        }
        #endregion
    }

}
