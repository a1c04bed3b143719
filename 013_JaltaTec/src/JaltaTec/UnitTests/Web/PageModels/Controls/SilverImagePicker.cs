/*
 * Page model for an image picker control. It finds image items by the exact text of their
 * label-container and clicks them to select them, then checks selection, counts, CSS values,
 * focus, help text and tooltip. Container and Images are looked up on every read rather than
 * cached, so each WaitUntil poll sees the current page. Most queries poll inside WaitUntil and
 * return the last value they observed, which leaves the caller to assert on the result. Tooltip
 * checks go through a SuggestionTooltip built from the page.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverImagePicker : BaseDataControl
    {
        /// <summary>
        /// Created once in the constructor and shared by HasToolTipDisplayed and GetToolTipText.
        /// </summary>
        readonly SuggestionTooltip SuggestionTooltip;
        public SilverImagePicker(BasePage page, string componentId) : base(page, componentId)
        {
            SuggestionTooltip = new SuggestionTooltip(page);
        }

        private IWebElement Container => ControlLayoutElement.FindElementSafe(By.ClassName("image-picker-holder"));

        /// <summary>
        /// Null when the image-picker-holder is absent, because of the ?. on Container.
        /// </summary>
        private IWebElement[] Images => Container?.FindElementsSafe(By.ClassName("item-container")).ToArray();
        
        /// <summary>
        /// True only when the base check passes and the holder exists and is displayed; if the wait
        /// ends without that, the value stays false.
        /// </summary>
        public override bool IsLoaded
        {
            get
            {
                bool isLoaded = false;
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() => isLoaded = base.IsLoaded && Container != null && Container.Displayed);
                });
                return isLoaded;
            }
        }

        /// <summary>
        /// Polls until an item whose label text equals labelName exactly; if none appears, image
        /// keeps its null, which is why callers use ?. on the result.
        /// </summary>
        private IWebElement GetImageByLabel(string labelName)
        {
            IWebElement image = null;
            WaitUntil(() =>
            {
                // An image without a label container makes the FindElementSafe result null, so
                // its Text is read through ?.
                image = Images?.FirstOrDefault(s => s.FindElementSafe(By.ClassName("label-container"))?.Text == labelName);
                return image != null;
            });
            return image;
        }

        /// <summary>
        /// Clicks each found item once, in the order given; labels with no matching item are
        /// skipped after their own wait.
        /// </summary>
        public void SelectImagesByLabelName(params string[] labelNames)
        {
            foreach (var label in labelNames)
            {
                var image = GetImageByLabel(label);
                image?.Click();
            }
        }

        /// <summary>
        /// With no labels the loop does nothing and the result is true; each label lookup runs its
        /// own wait inside this outer one.
        /// </summary>
        public bool HasImagesSelected(params string[] labelNames)
        {
            var selection = true;
            WaitUntil(() =>
            {
                selection = true;
                foreach (var label in labelNames)
                {
                    var image = GetImageByLabel(label);
                    // Compared with true so that a missing image, which gives null, also clears
                    // the selection flag.
                    if (image?.HasClass("selected") != true)
                    {
                        // The flag is set back to true at the start of each poll, so a later
                        // selection is still seen before the wait runs out.
                        selection = false;
                        break;
                    }
                }
                return selection;
            });
            return selection;
        }

        /// <summary>
        /// Counts every item-container in the holder, whether displayed or not.
        /// </summary>
        public int GetCountOfAllImages()
        {
            return Images.Length;
        }

        /// <summary>
        /// Re-counts on each poll and returns false if the count has not matched by the end of
        /// timeout.
        /// </summary>
        public bool HasImagesCountMatched(int expectedLength, TimeSpan timeout)
        {
            var isMatched = false;
            WaitUntil(() =>
            {
                isMatched = GetCountOfAllImages().Equals(expectedLength);
                return isMatched;
            }, timeout);
            return isMatched;
        }

        public void AssertCssStyle(string labelName, string css, string cssValue, string message)
        {
            AssertCssValue(GetImageByLabel(labelName), css, cssValue, message, 2);
        }

        /// <summary>
        /// Checks the item's Label child; a missing item or child reaches AssertCssValue as null.
        /// </summary>
        public void AssertLabelCssStyle(string labelName, string css, string cssValue, string message)
        {
            var image = GetImageByLabel(labelName)?.FindElementSafe(By.ClassName("Label"));
            AssertCssValue(image, css, cssValue, message, 2);
        }

        /// <summary>
        /// Same as AssertLabelCssStyle, but it checks the item's img element instead.
        /// </summary>
        public void AssertImageCssStyle(string labelName, string css, string cssValue, string message)
        {
            var image = GetImageByLabel(labelName)?.FindElementSafe(By.TagName("img"));
            AssertCssValue(image, css, cssValue, message, 2);
        }

        public override bool IsActive()
        {
            return IsElementActive(Container);
        }

        /// <summary>
        /// Polls the same check as IsActive; the default timeout passes null through to WaitUntil.
        /// </summary>
        public override bool IsActiveWithWait(TimeSpan? timeout = default)
        {
            bool isActive = false;
            WaitUntil(() =>
            {
                isActive = IsElementActive(Container);
                return isActive;
            }, timeout);
            return isActive;
        }

        /// <summary>
        /// Tab is sent to the holder, which moves keyboard focus off the control.
        /// </summary>
        public override void Tabout()
        {
            Container.SendKeys(Keys.Tab);
        }

        public void SetFocus()
        {
            Container.Focus();
        }

        /// <summary>
        /// Hovers the label-container rather than the item itself, and does nothing when no item
        /// has that label.
        /// </summary>
        public void Hover(string labelName)
        {
            var image = GetImageByLabel(labelName);
            if (image == null)
            {
                return;
            }
            image.FindElementSafe(By.ClassName("label-container"))?.Hover();
        }

        /// <summary>
        /// Each poll hovers image-container and then reads the layout element's title, for up to 5
        /// seconds; the result is an empty string if no title appears.
        /// </summary>
        public override string HelpMessage
        {
            get
            {
               string message = string.Empty;
               WaitUntil(() =>
               {
                   ControlLayoutElement.FindElementSafe(By.ClassName("image-container"))?.Hover();
                   message = ControlLayoutElement.GetAttribute("title");
                   return !string.IsNullOrEmpty(message);
               }, TimeSpan.FromSeconds(5));
               return message;
            }
        }

        public bool HasToolTipDisplayed()
        {
            bool isDisplayed = false;
            WaitUntil(() =>
            {
                // GetUIToolTip is called twice per poll: the first result is checked for null and
                // the second for Displayed.
                isDisplayed = SuggestionTooltip.GetUIToolTip() != null && SuggestionTooltip.GetUIToolTip().Displayed;
                return isDisplayed;
            });
            return isDisplayed;
        }

        public string GetToolTipText
        {
            get
            {
                // Null when no tooltip element is found.
                return SuggestionTooltip.GetUIToolTip()?.Text;
            }
        }
    }
}
