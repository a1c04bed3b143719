/*
 * Page-object wrappers for a run-action element shown as a button, a link or an image. Each
 * subclass gives only an element id, and the shared base adds clicking and a load check. The
 * button also reads its value and title, the link its text, and the image its source.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public abstract class RunActionPart : BaseSilverPart
    {
        protected abstract string ID { get; }

        /// <summary>
        /// The id becomes a CSS id selector, so "runActionBtn" gives "#runActionBtn".
        /// </summary>
        protected override string MainContainerSelector => "#" + ID;

        public RunActionPart(BasePage page, string componentId) : base(page, componentId)
        { }

        public void Click()
        {
            MainContainer.Click();
        }

        public bool IsLoaded(TimeSpan? timeout = null)
        {
            // The flag keeps the result of the last check made inside the wait, and that result is
            // what the method returns.
            bool isLoaded = false;
            this.WaitUntil(() =>
            {
                // The null test comes first so that IsStale and Displayed are never called on a
                // missing element.
                isLoaded = MainContainer != null && !MainContainer.IsStale() && MainContainer.Displayed;
                return isLoaded;
            }, timeout);
            return isLoaded;
        }
    }

    public class RunActionButtonPart : RunActionPart
    {
        protected override string ID => "runActionBtn";

        public RunActionButtonPart(BasePage page, string componentId)
            : base(page, componentId)
        { }

        public string Text => MainContainer.GetAttribute("value");

        public bool HasNoActionTitle()
        {
            // This is an exact, case-sensitive match on the title text.
            return MainContainer.GetAttribute("title") == "Action is not found";
        }
    }

    public class RunActionLinkPart : RunActionPart
    {
        protected override string ID => "runActionLink";

        public RunActionLinkPart(BasePage page, string componentId)
            : base(page, componentId)
        { }

        public string Text => MainContainer.Text;
    }

    public class RunActionImagePart : RunActionPart
    {
        protected override string ID => "runActionImage";

        public RunActionImagePart(BasePage page, string componentId)
            : base(page, componentId)
        { }

        public bool HasImage(string source, bool relative = true)
        {
            // By default the source is treated as relative, so callers pass false to check a full
            // source.
            return MainContainer.HasSource(source, relative);
        }
    }
}
