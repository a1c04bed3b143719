/*
 * Multi-file upload area page model that differs from its base area control only by the CSS
 * selector naming its root element.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public class SilverMultiFileUploadArea : FileUploadAreaControl
    {
        protected SilverMultiFileUploadArea(BasePage page) : base(page) { }
        public SilverMultiFileUploadArea(BasePage page, string componentId) : base(page, componentId) { }

        public override string CssSelector => ".SilverMultiFileUploadAreaDiv";
    }
}
