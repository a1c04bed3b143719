/*
 * Page-object wrapper for a file download control in Selenium UI tests. It reads the file name and
 * mode attributes from the control's element and builds the matching download URL. It then passes
 * that URL, with the expected size, to the inherited size assertion.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public class FileDownloadControl : AbstractFileControl
    {
        protected FileDownloadControl(BasePage page) : base(page)
        {
        }

        public FileDownloadControl(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// downloadAction only matters in DownloadFile_Selectable mode, where it must be exactly
        /// "Direct Download" or "Download URL".
        /// </summary>
        public void AssertDownloadedFileSize(long fileSize, string downloadAction = "")
        {
            string downloadUrl = GetFileDownloadUrl(downloadAction);
            AssertDownloadFileSize(fileSize, downloadUrl);
        }
        
        /// <summary>
        /// Picks an endpoint by the mode attribute. Returns an empty string when the file name is
        /// missing or no branch matches, for example Selectable mode with the default empty action.
        /// </summary>
        private string GetFileDownloadUrl(string downloadAction = "")
        {
            string fileName = fileElement?.GetAttribute("fileNameforfileform");
            string mode = fileElement?.GetAttribute("strCheckFileType");
            string downloadURL = "";
            // Only the URL branch below uses this flag.
            bool isStaticFile = fileName?.Contains("StaticFile") ?? false;
            var baseUrl = Helpers.GetBaseUrl();
            if (!string.IsNullOrEmpty(fileName) && mode == "DownloadFile_FileData")
            {
                downloadURL = baseUrl + "/HUI/HtmlPage/Page/SingleFileDownloadFileData?strFileName=" + fileName;
            }
            else if (!string.IsNullOrEmpty(fileName) && (mode == "DownloadFile_DirectSave" || (mode == "DownloadFile_Selectable" && downloadAction == "Direct Download")))
            {
                downloadURL = baseUrl + "/HUI/HtmlPage/Page/SingleFileDownloadReference?strFileName=" + fileName;
            }
            else if (!string.IsNullOrEmpty(fileName) && (mode == "DownloadFile_URL" || (mode == "DownloadFile_Selectable" && downloadAction == "Download URL")))
            {
                // A name containing StaticFile goes through the file-data endpoint even in URL
                // mode; otherwise the element's own fileurl attribute is used as is.
                downloadURL = isStaticFile ? baseUrl + "/HUI/HtmlPage/Page/SingleFileDownloadFileData?strFileName=" + fileName : fileElement?.GetAttribute("fileurl");
            }

            return downloadURL;
        }

        public void Click()
        {
            fileElement.Click();
        }

    }
}
