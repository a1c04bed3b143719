using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart.Sections
{
    /// <summary>
    /// The footer of the folder timeline: the comment box, which grows line by line with its text,
    /// and its send button.
    /// </summary>
    public class TimelineFooter : BaseSubPage
    {
        private readonly FolderTimelineSilverPart folderTimelineSilverPart;
        public TimelineFooter(FolderTimelineSilverPart folderTimelineSilverPart) : base(folderTimelineSilverPart)
        {
            this.folderTimelineSilverPart = folderTimelineSilverPart;
        }

        private IWebElement Footer => folderTimelineSilverPart.FolderTimelinePart.FindElementSafe(By.ClassName("ah_footer"));
        private IWebElement CommentBox => Footer?.FindElementSafe(By.TagName("textarea"));
        private IWebElement SendButton => Footer?.FindElementSafe(By.ClassName("ah_send"));

        public bool IsLoaded() => Footer != null && Footer.Displayed;

        /// <summary>
        /// Types the comment and sends it, then waits for the timeline to show it.
        /// </summary>
        public void AddComment(string comment)
        {
            OnlyAddTextInCommentBox(comment);
            SendButton.Click();
            folderTimelineSilverPart.WaitUntilSpinnerGone(10);
        }

        /// <summary>
        /// Types the text into the comment box without sending it.
        /// </summary>
        public void OnlyAddTextInCommentBox(string text)
        {
            CommentBox.SendKeys(text);
        }

        /// <summary>
        /// Types "@" and a name into the comment box, which offers the accounts to mention.
        /// </summary>
        public void AccountSearch(string text)
        {
            CommentBox.SendKeys(text);
        }

        /// <summary>
        /// Adds a line to the comment box with Shift+Enter, which does not send the comment.
        /// </summary>
        public void AddLineToCommentBox()
        {
            new Actions(_driver).Click(CommentBox).KeyDown(Keys.Shift).SendKeys(Keys.Enter).KeyUp(Keys.Shift).Perform();
        }

        public void ResetCommentBox()
        {
            CommentBox.Clear();
            // Clear sets the value without an input event, so a key is typed and removed for the
            // box to size itself again.
            CommentBox.SendKeys(" " + Keys.Backspace);
        }

        /// <summary>
        /// The lines the comment box shows: its height divided by its line height.
        /// </summary>
        public int GetCommentBoxNumberOfLines()
        {
            double lineHeight = ParsePixels(CommentBox.GetCssValue("line-height"));
            double height = CommentBox.Size.Height - ParsePixels(CommentBox.GetCssValue("padding-top")) - ParsePixels(CommentBox.GetCssValue("padding-bottom"));
            return lineHeight > 0 ? (int)Math.Round(height / lineHeight) : 0;
        }

        private static double ParsePixels(string value)
        {
            double.TryParse(value?.Replace("px", string.Empty), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double pixels);
            return pixels;
        }
    }
}
