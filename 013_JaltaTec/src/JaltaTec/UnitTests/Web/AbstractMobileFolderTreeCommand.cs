/*
 * Commands that act on one named entry of a mobile folder tree. Each keeps the folder name, and
 * Run clicks something inside the element it is given. The expand command clicks the link whose
 * data-folder-name equals that name. The click command clicks the first .folder-navigate element
 * and ignores the name.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web
{
    public abstract class AbstractMobileFolderTreeCommand
    {
        public string FolderName { get; set; }
        protected AbstractMobileFolderTreeCommand(string folderName)
        {
            FolderName = folderName;
        }
        public abstract void Run(IWebElement element);
        public virtual string GetContainerQuery()
        {
            // Builds a jQuery fragment that keeps elements whose trimmed HTML equals FolderName
            // exactly, then climbs to their nearest li. The doubled braces become single braces
            // after formatting.
            return string.Format("filter(function(){{return $.trim($(this).html())=='{0}'}}).closest('li')", FolderName);
        }
    }
    public class MobileFolderTreeExpandCommand : AbstractMobileFolderTreeCommand
    {
        public MobileFolderTreeExpandCommand(string folderName) : base(folderName)
        {
        }
        public override void Run(IWebElement element)
        {
            // The selector matches FolderName, so it decides which expand
            // link is clicked.
            var expandElement = element.FindElement(By.CssSelector(string.Format("a[data-folder-name='{0}']", FolderName)));
            expandElement.Click();
        }
    }
    public class MobileFolderTreeClickCommand : AbstractMobileFolderTreeCommand
    {
        public MobileFolderTreeClickCommand(string folderName) : base(folderName)
        {
        }

        public override void Run(IWebElement element)
        {
            var clickElement = element.FindElement(By.CssSelector(".folder-navigate"));
            clickElement.Click();
        }
    }
}
