/*
 * Wraps one file-handling element of a page control for UI tests. The componentId constructor
 * finds the element once under the control's layout element, using the CssSelector a derived class
 * supplies. Every later query, style check and key action goes to that cached element.
 * SetButtonType needs to be called before LabelText is read for button-style controls, because it
 * picks where the label text comes from. AssertDownloadFileSize works apart from the browser and
 * fetches the URL directly over HTTP.
 */
using System;
using System.Net;
using static JaltaTec.UnitTests.Web.Extenders.WebDriverExtender;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;
using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public abstract class AbstractFileControl : BaseDataControl
    {
        protected IWebElement fileElement;

        protected ButtonType buttonType;

        /// <summary>
        /// The base constructor reads this, so an override is used before the derived class's own
        /// constructor body has run; left as is, it returns null.
        /// </summary>
        public virtual string CssSelector { get; }

        /// <summary>
        /// Leaves fileElement null, so a derived class using this constructor has to set it before
        /// any member here touches it.
        /// </summary>
        protected AbstractFileControl(BasePage page) : base(page)
        {
        }

        public AbstractFileControl(BasePage page, string componentId) : base(page, componentId)
        {
            fileElement = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, CssSelector);
        }

        public void SetButtonType(ButtonType buttonType)
        {
            this.buttonType = buttonType;
        }
        public string LabelText
        {
            get
            {
                // Button types are input elements, which show their text in the value attribute;
                // other types use the element text.
                return buttonType == ButtonType.Button ? fileElement.GetAttribute("value") : fileElement.Text;
            }
        }
        public virtual bool IsButtonType()
        {
            return fileElement.TagName == "input";
        }
        public virtual bool IsLinkType()
        {
            return fileElement.TagName == "a";
        }
        public virtual void Trigger(string keyValue)
        {
            fileElement.SendKeys(keyValue);
        }
        /// <summary>
        /// Sends Tab through Actions to whichever element has focus at that moment, not
        /// specifically to fileElement.
        /// </summary>
        public override void Tabout()
        {
            new Actions(_driver).SendKeys(Keys.Tab).Perform();
        }
        public void SetFocus()
        {
            fileElement.Focus();
        }
        public override bool IsActive()
        {
            return IsElementActive(fileElement);
        }
        public bool HasFontFamily(string value)
        {
            return HasFontFamily(fileElement, value);
        }
        public void AssertFileControlStyle(string css, string cssValue, string message)
        {
            AssertCssValue(fileElement, css, cssValue, message);
        }

        /// <summary>
        /// The request goes out from the test process with its own HTTP client, so it carries none
        /// of the browser session's cookies.
        /// </summary>
        public void AssertDownloadFileSize(long fileSize, string downloadUrl)
        {
            var url = downloadUrl;

            bool fileDownloadStatus;
            long downloadedFileSize;
            var request = WebRequest.CreateHttp(url);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                fileDownloadStatus = HttpStatusCode.OK == response.StatusCode;
                // ContentLength is the Content-Length header value, or -1 when the server sends
                // none.
                downloadedFileSize = response.ContentLength;
            }

            FrameworkUnitTestAssertion.Assert(fileDownloadStatus, $"Fail: File is not downloaded by url '{url}'");
            // Allows a one-byte difference: if 1024 is expected, an actual 1025 passes and 1026
            // fails.
            FrameworkUnitTestAssertion.Assert(Math.Abs(fileSize - downloadedFileSize) <= 1, $"Fail: File size does not matched. Expected - '{fileSize}' and actual - '{downloadedFileSize}'");
        }
    }
}
