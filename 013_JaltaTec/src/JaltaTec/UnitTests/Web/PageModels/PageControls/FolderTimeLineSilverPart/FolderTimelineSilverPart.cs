/*
 * Page model for a timeline part inside a silver-part layout. It finds the wrapper element with
 * class ah_wrapper and builds the header, switches, content and footer section objects on first
 * access, then caches them. IsLoaded reads FolderTimelinePart first, so the wrapper is located
 * before any section is asked about its state. It reports loaded only when both content and footer
 * say they are loaded. WaitUntilSpinnerGone searches from _driver rather than from this part, so
 * it sees loading indicators anywhere on the page.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart.Sections;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart
{
    public class FolderTimelineSilverPart:BaseSilverPart
    {
        #region Constructor 
        public FolderTimelineSilverPart(BasePage basePage, string componentId) : base(basePage, componentId) { }
        TimelineHeader timelineHeader;
        TimelineSwitches timelineSwitches;
        TimelineContent timelineContent;
        TimelineFooter timelineFooter;
        IWebElement folderTimelinePart;
        public IWebElement FolderTimelinePart
        {
            get
            {
                // The cached wrapper is fetched again when it is missing or stale, so callers get
                // a live element after a re-render. The lookup runs inside the stale-protection
                // helper.
                if (folderTimelinePart == null || folderTimelinePart.IsStale())
                    WebTestsHelper.DoSafeFromStaling(WaitableDriver, () => folderTimelinePart = SilverPartLayoutElement.FindElement(By.ClassName("ah_wrapper")));
                return folderTimelinePart;
            }
        }

        public bool IsLoaded()
        {
            // result stays false when the wrapper is null, because the wait is then skipped
            // entirely.
            bool result = false;
            DoSafeFromStaling(() =>
            {
               if (FolderTimelinePart != null)
                {
                    WaitUntil(() =>
                    {
                        // Both sections must be loaded in the same poll; content loaded with the
                        // footer not yet loaded keeps the wait going.
                        result = Content.IsLoaded() && Footer.IsLoaded();
                        return result;
                    });
                }
            });
            return result;
        }
        #endregion

        #region Section Elements
        public TimelineHeader Header => timelineHeader = timelineHeader ?? new TimelineHeader(this);
        public TimelineSwitches Switches => timelineSwitches = timelineSwitches ?? new TimelineSwitches(this);
        public TimelineContent Content
        {
            get
            {
                // Only Content creation is wrapped in stale protection; the other sections are
                // created with a plain null-coalescing assignment.
                DoSafeFromStaling(()=> timelineContent = timelineContent ?? new TimelineContent(this));
                return timelineContent;
            }
        }
         public TimelineFooter Footer => timelineFooter = timelineFooter ?? new TimelineFooter(this);
        #endregion

        #region UI Actions
        public void WaitUntilSpinnerGone(int timeout)
        {
            WaitUntil(() =>
            {
                // A null result from the safe lookup counts as no spinner. timeout is in seconds,
                // so 30 gives a 30-second TimeSpan.
                IWebElement spinner = _driver.FindElementSafe(By.ClassName("ah_loading_indicator"));
                return spinner == null;
            }, TimeSpan.FromSeconds(timeout));

        }
        #endregion
    }
}
