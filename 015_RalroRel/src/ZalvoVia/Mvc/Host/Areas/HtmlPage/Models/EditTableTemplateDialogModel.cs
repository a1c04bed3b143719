/*
 * Carries what the table template editing dialog needs: the template, the loaders for merge data
 * and images, the handler strings for the OK and Cancel buttons, and the window settings.
 * TableTemplateDesignerModel holds only the template and the two loaders.
 */
using System.Drawing;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class EditTableTemplateDialogModel
    {
        public EditTableTemplateDialogModel()
        {
            DefaultWindowSize = new Size(640, 500);
        }

        public Size DefaultWindowSize { get; set; }

        public TableTemplate TableTemplate { get; set; }

        public IMergeDataLoader DataLoader { get; set; }

        public IMergeDataLoader ImagesDataLoader { get; set; }

        public string OnOkButtonClick { get; set; }

        public string OnCancelButtonClick { get; set; }

        /// <summary>
        /// Fixed identifier that is the same for every instance.
        /// </summary>
        public string WindowId => "EditTableTemplateDialog";

        public string WindowTitle { get; set; }
    }

    public class TableTemplateDesignerModel
    {
        public TableTemplate TableTemplate { get; set; }

        public IMergeDataLoader DataLoader { get; set; }

        public IMergeDataLoader ImagesDataLoader { get; set; }
    }
}
