/*
 * Page-model control for a multi-file upload field in web UI tests. It reuses the single-file
 * upload control, overrides the container class name with the multi-file one, and adds two
 * assertions that check where the action element sits inside Container against an expected label
 * alignment.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;
using JaltaTec.UnitTests;
using TorveNor.Design.Properties;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public class FilesUploadSimpleControl : FileUploadSimpleControl
    {
        #region Construction

        public FilesUploadSimpleControl(BasePage page, string id) : base(page, id)
        { }

        #endregion
        
        #region Properties


        protected override string ContainerClassName
        {
            get
            {
                return "dp-multi-file-upload";
            }
        }
        
        #endregion

        #region Public Methods


        public void AssertHorizontalAlignment(LabelAlignment alignment)
        {
            // WebTestsHelper compares ActionElement's horizontal placement within Container with
            // the expected alignment; a false result fails the test, naming that alignment.
            bool isHorizontallyAligned = WebTestsHelper.IsHorizontallyAligned(Container, ActionElement, alignment, 5);
            FrameworkUnitTestAssertion.Assert(isHorizontallyAligned, string.Format("Fail: Horizontal alignment is not working on FilesUpload. Expected alignment '{0}'", alignment));
        }

        public void AssertVerticalAlignment(LabelVerticalAlignment alignment)
        {
            // Same check on the vertical axis, but the helper's last argument is 2 here rather
            // than 5.
            bool isVerticallyAligned = WebTestsHelper.IsVerticallyAligned(Container, ActionElement, alignment, 2);
            FrameworkUnitTestAssertion.Assert(isVerticallyAligned, string.Format("Fail: Vertical alignment is not working on FilesUpload. Expected alignment '{0}'", alignment));
        }
        #endregion
    }
}
