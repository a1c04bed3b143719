/*
 * Lists, counts, removes and downloads uploaded files inside a given container, for several file
 * controls. The owning control is passed as page, and Initialize picks the CSS class names for
 * rows, names and icons from its runtime type, so every lookup depends on that match.
 * UploadedFiles queries the container again on each access, and GetFile finds a row by its
 * file-name text, which the action methods then click into.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System.Linq;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public class CommonUploadFiles : BaseSubPage
    {
        private readonly IWebElement FileUploadContainer;
        private readonly BasePage Page;
        string FilesClassName;
        string FileNameClassName;
        string RemoveIconClassName;
        string DownloadIconClassName;
        public CommonUploadFiles(BasePage page, IWebElement parentElement) : base(page)
        {
            FileUploadContainer = parentElement;
            Page = page;
            Initialize();
        }

        /// <summary>
        /// This runs a fresh query on each access, so waits see rows added or removed after
        /// construction.
        /// </summary>
        IWebElement[] UploadedFiles => FileUploadContainer.FindElementsSafe(By.ClassName(FilesClassName)).ToArray();

        public void AssertUploadFileCount(int expectedCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            int actualCount = 0;
            // The timeout parameter is passed on to the wait.
            WaitUntil(() => result = (actualCount = UploadedFiles.Length) == expectedCount, System.TimeSpan.FromSeconds(timeout));
            // actualCount is the last count seen during the wait, not a fresh read.
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{expectedCount}' but getting '{actualCount}'.");
        }
        IWebElement GetFile(string fileName)
        {
            // Takes the first row whose name text matches exactly, with case counting. Returns
            // null when no row matches.
            return UploadedFiles.FirstOrDefault(i => i.FindElementSafe(By.ClassName(FileNameClassName)).Text == fileName);
        }

        public bool HasFile(string fileName)
        {
            bool result = false;

            WaitUntil(() =>
            {
                IWebElement file = GetFile(fileName);
                // The method returns the last polled result, so false means the file was never
                // found and displayed during the wait.
                return result = file != null && file.Displayed;
            });
            return result;
        }

        public void RemoveFile(string fileName)
        {
            // Assumes the file is listed; if GetFile returns null, this throws.
            GetFile(fileName).FindElementSafe(By.ClassName(RemoveIconClassName)).Click();
        }
        public void DownloadFile(string fileName)
        {
            GetFile(fileName).FindElementSafe(By.ClassName(DownloadIconClassName)).Click();
        }

        private void Initialize()
        {
            // If the page matches none of these types, the class names stay null.
            switch (Page)
            {
                case BaseSimpleFileUploadArea _:
                    FilesClassName = "dp-file-upload-area__uploaded-file";
                    FileNameClassName = "dp-file-upload-area__file-name";
                    RemoveIconClassName = "dp-file-upload-area__remove-file-button";
                    break;
                case FileUploadSimpleControl _:
                    FilesClassName = "dp-uploaded-file__info";
                    FileNameClassName = "dp-uploaded-file__name";
                    RemoveIconClassName = "dp-uploaded-file__remove";
                    DownloadIconClassName = "dp-uploaded-file__download";
                    break;
                case FilesDownloadSimpleControl _:
                    FilesClassName = "dp-multiple-file-download__info";
                    FileNameClassName = "dp-multiple-file-download__file-name";
                    break;
            }
        }
    }
}
