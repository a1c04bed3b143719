/*
 * Base for report dialogs: each constructor builds the dialog through Dialog, then wraps its body
 * element in a ReportViewer exposed as ReportViewerPart.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;


namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class ReportDialog : Dialog
	{
		public ReportViewer ReportViewerPart { get; }

		protected ReportDialog(BasePage page, string dialogTitle, string bodySelector)
			: base(page, dialogTitle, bodySelector, false, false)
		{
			ReportViewerPart = new ReportViewer(page, DialogBodyElement);
		}

		/// <summary>
		/// Finds the dialog by the generic .ui-dialog selector instead of by a title.
		/// </summary>
		protected ReportDialog(BasePage page)
			: base(page, ".ui-dialog", true, true)
		{
			ReportViewerPart = new ReportViewer(page, DialogBodyElement);
		}

	}
}
