/*
 * Page object for a file-download control that reuses the shared simple-file behaviour and only
 * supplies its own control name.
 */
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public class FileDownloadSimpleControl : BaseSimpleFileControl
    {
        public FileDownloadSimpleControl(BasePage page, string id) : base(page, id)
        { }

        public override string ControlName => "file-download";
    }
}
