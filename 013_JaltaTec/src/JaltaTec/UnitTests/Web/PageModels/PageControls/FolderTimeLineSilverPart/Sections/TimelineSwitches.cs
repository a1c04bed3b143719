using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart.Sections
{
    /// <summary>
    /// The switches of the folder timeline: show by state or in sequence, view expanded or
    /// collapsed, and the sticky mode icon. A toggle's element carries the class
    /// "ah_switch_" plus its value's name in lower case, and "ah_active" while it is on.
    /// </summary>
    public class TimelineSwitches : BaseSubPage
    {
        private readonly FolderTimelineSilverPart folderTimelineSilverPart;
        public TimelineSwitches(FolderTimelineSilverPart folderTimelineSilverPart) : base(folderTimelineSilverPart)
        {
            this.folderTimelineSilverPart = folderTimelineSilverPart;
        }

        private IWebElement Switches => folderTimelineSilverPart.FolderTimelinePart.FindElementSafe(By.ClassName("ah_switches"));
        private IWebElement ShowByToggles => Switches?.FindElementSafe(By.ClassName("ah_show_by"));
        private IWebElement GetToggle(string value) => Switches?.FindElementSafe(By.ClassName("ah_switch_" + value.ToLowerInvariant()));

        public bool IsLoaded()
        {
            bool result = false;
            WaitUntil(() => result = Switches != null && Switches.Displayed, TimeSpan.FromSeconds(5));
            return result;
        }

        public bool HasExpandCollapseIcon() => Switches?.FindElementSafe(By.ClassName("ah_expand_collapse"))?.Displayed == true;

        public bool HasStickyModeIcon() => Switches?.FindElementSafe(By.ClassName("ah_sticky_mode"))?.Displayed == true;

        /// <summary>
        /// Whether the show-by toggle's state is the one expected (on when isActive) within a few
        /// seconds.
        /// </summary>
        public bool IsActiveShowBy(ShowBy showBy, bool isActive)
        {
            bool result = false;
            WaitUntil(() =>
            {
                IWebElement toggle = GetToggle(showBy.ToString());
                return result = toggle != null && toggle.HasClass("ah_active") == isActive;
            }, TimeSpan.FromSeconds(5));
            return result;
        }

        public bool IsShowByTogglesVisible()
        {
            bool result = false;
            WaitUntil(() => result = ShowByToggles != null && ShowByToggles.Displayed, TimeSpan.FromSeconds(5));
            return result;
        }

        public bool IsShowByTogglesHidden()
        {
            bool result = false;
            WaitUntil(() => result = ShowByToggles == null || !ShowByToggles.Displayed, TimeSpan.FromSeconds(5));
            return result;
        }

        public void ToggleShowBy(ShowBy showBy)
        {
            GetToggle(showBy.ToString()).Click();
            folderTimelineSilverPart.WaitUntilSpinnerGone(10);
        }

        public void ToggleViewBy(ViewBy viewBy)
        {
            GetToggle(viewBy.ToString()).Click();
            folderTimelineSilverPart.WaitUntilSpinnerGone(10);
        }
    }
}
