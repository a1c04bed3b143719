/*
 * Page-object wrapper for a file upload control. Clicking the element opens an upload dialog, and
 * uploaded files are found by their displayed name inside the control layout. The upload's size is
 * checked by building a download URL from the upload element's attributes and handing it to the
 * inherited size assertion.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public class FileUploadControl : AbstractFileControl
    {
        protected FileUploadControl(BasePage page) : base(page)
        {
        }

        public FileUploadControl(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// Uses the default "File Upload" dialog title; call the overload when the page titles the
        /// dialog differently.
        /// </summary>
        public FileUploadDialog ClickUpload()
        {
            fileElement.Click();
            return new FileUploadDialog(this,"File Upload");
        }

        public FileUploadDialog ClickUpload(string dialogName)
        {
            fileElement.Click();
            return new FileUploadDialog(this, dialogName);
        }

        private string GetFileDownloadUrl()
        {
            // Reads the server response path and the file name from the upload element; if either
            // is empty the returned URL is empty.
            var downloadFileElement = ControlLayoutElement.FindElementSafe(By.ClassName("SilverFileuploadStyle"));
            string responseFilePath = downloadFileElement?.GetAttribute("responsefilepath");
            string fileName = downloadFileElement?.GetAttribute("filename");
            var baseUrl = Helpers.GetBaseUrl();
            string downloadURL = string.IsNullOrEmpty(responseFilePath) || string.IsNullOrEmpty(fileName) ? ""
                : baseUrl + "/HUI/action/DownloadFileData?fname=" + responseFilePath + "&dname=" + fileName;
            return downloadURL;
        }

        public void AssertUploadedFileSize(long fileSize)
        {
            string downloadUrl = GetFileDownloadUrl();
            AssertDownloadFileSize(fileSize, downloadUrl);
        }

        /// <summary>
        /// Queried again on each access, so the result reflects files added or removed since the
        /// last call.
        /// </summary>
        private IWebElement[] AllFiles => ControlLayoutElement.FindElementsSafe(By.ClassName("uploadedFile")).ToArray();

        private IWebElement GetFile(string name)
        {
            // Exact text match. Returns null when no file has that name, and the first match when
            // names repeat.
            return AllFiles.FirstOrDefault(i=>i.FindElementSafe(By.ClassName("file-name")).Text == name);
        }

        public bool HasUploadedFile(string name)
        {
            return GetFile(name) != null;
        }

        public void RemoveFile(string name)
        {
            var fileElement = GetFile(name);
            // Fails the test when the file is absent or hidden, before the remove icon is looked
            // up and clicked.
            FrameworkUnitTestAssertion.Assert(fileElement != null && fileElement.Displayed, name + " file is not present to remove.");
            fileElement.FindElementSafe(By.ClassName("fileRemoveIcon")).Click();
        }

    }
}
