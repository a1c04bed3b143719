/*
 * Models the image picker dialog. A test chooses a source with a radio button and then either
 * searches the library and clicks an icon, or types a URL. AssertUrl polls the URL field until it
 * holds the expected value.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class ImagePickerDialog:Dialog
    {
        private readonly IWebElement radioButtonList;
        private IWebElement iconListContainer;

        public ImagePickerDialog(BasePage page,string dialogName="Pick Image") :
            base(page, dialogName, ".ui-dialog-content", true, true)
        {
            // The radio list is found once and reused by SelectSource.
            radioButtonList = DialogBodyElement.FindElementSafe(By.ClassName("RadioButtonListContainer"));
        }

        public ImagePickerDialog SelectSource(ImageSource imageSource)
        {
            var radioButtons = radioButtonList.FindElementsSafe(By.ClassName("radiobox")).ToArray();
            // Any source other than URL or File selects "From Library". First throws if no radio
            // caption contains the expected text.
            if (imageSource == ImageSource.URL)
            {
                radioButtons.First(ele => ele.Text.Contains("From Url")).Click();
            }
            else if (imageSource == ImageSource.File)
            {
                radioButtons.First(ele => ele.Text.Contains("From File")).Click();
            }
            else
            {
                radioButtons.First(ele => ele.Text.Contains("From Library")).Click();
            }
            // Returns this so the source choice can be chained with a search.
            return this;
        }
        public void ClickOnPickButton() => ContainerElement.FindElementSafe(By.Id("ctl00_Content_PickImageDialog_btnSaveDialog")).Click();

        public ImagePickerDialog SearchAndselectIcon(string iconName)
        {
            // The search box is scoped to the dialog body, and the search is submitted before the
            // results are polled.
            var searchBox = new SearchBox(_driver, DialogBodyElement);
            searchBox.Text = iconName;
            searchBox.Submit();
            IWebElement serachedIcon = null;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {

                    // The icon list is found again on each poll, because the results can be
                    // replaced after a search.
                    iconListContainer = DialogBodyElement.FindElementSafeWithWait(By.ClassName("img_list"), 10);
                    serachedIcon = iconListContainer.FindElementsSafe(By.ClassName("imageListItem")).
                    FirstOrDefault(s => s.Displayed);

                    // Keep polling until a displayed result exists; the first displayed item is
                    // the one clicked.
                    return serachedIcon != null;
                });

                if (serachedIcon != null)
                {
                    serachedIcon.Click();
                }
                else
                {
                    // Reached only when the wait ends without a match.
                    throw new FrameworkAssertion("no icon found regarding search term:" + iconName);
                }
            });
            return this;
        }
        private IWebElement URLInput => DialogBodyElement.FindElementSafe(By.ClassName("url-input"));
        /// <summary>
        /// Re-queried on each access; setting it appends, as SendKeys does not clear the field
        /// first.
        /// </summary>
        public string URL { get => URLInput.GetAttribute("value"); set => URLInput.SendKeys(value); }

        public void AssertUrl(string imageURL, string failMessage, int timeout = 10)
        {
            var result = false;
            // The assignment inside the lambda keeps the last comparison, so result reflects the
            // final poll.
            WaitUntil(() => result = URL == imageURL, System.TimeSpan.FromSeconds(timeout));
            // The failure text reads URL again, so it shows the value at assertion time.
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected image URL as '" + imageURL + "' but getting " + URL);
        }
    }
}
