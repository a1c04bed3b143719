/*
 * Two generic controllers that open a print/export dialog for either a page or a report context.
 * They turn the dialog's download, email and print requests into exporter runs that receive the
 * caller's exporterParam. PrintExportControllerEx shows its dialog at once and builds a runtime
 * print context on a background thread through PrintExportService, and its handlers ignore
 * requests until that context is stored. PrintExportController passes the settings chosen in the
 * dialog straight to PrintExporter and refuses to email HTML output.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Page;
using TorveNor.SL;
namespace NorbeTix.UI.Export
{
	/// <summary>
	/// Controls the Print()/Export() logic when triggered by the component
	/// </summary>
    public sealed class PrintExportControllerEx<T>
    {
        /// <summary>
        /// Passed unchanged to every exporter's Start.
        /// </summary>
        private T exporterParam;
		private PrintContextEx printContext;
        private string folderId;
        private string reportContextId;
        private string pageId;
        private FlowReference[] outputHandlers;
        private string defaultTemplateId;
		private TorveNor.Design.Report.ReportView[] exportViews;
        private string defaultViewName;
		/// <summary>
		/// Chooses between the page fields (folderId, pageId) and the report fields when the dialog
		/// and context are built.
		/// </summary>
		private bool isPage = false;
		
        public PrintExportControllerEx(T exporterParam, string folderId, string reportContextId, string defaultTemplateId, FlowReference[] outputHandlers, TorveNor.Design.Report.ReportView[] exportViews, string defaultViewName = null)
        {
            // Only the context id is checked. The folder, template, handlers and views may be
            // null.
            if (String.IsNullOrWhiteSpace(reportContextId))
                throw new ArgumentNullException("reportContextId");

			this.exporterParam = exporterParam;
            this.folderId = folderId;
            this.reportContextId = reportContextId;
			this.isPage = false;
			this.defaultTemplateId = defaultTemplateId;
			this.outputHandlers = outputHandlers;
			this.exportViews = exportViews;
			this.defaultViewName = defaultViewName;
        }
		

		/// <summary>
		/// The page constructor checks none of its arguments.
		/// </summary>
		public PrintExportControllerEx(T exporterParam, string folderId, string pageId)
		{
			this.exporterParam = exporterParam;
			this.folderId = folderId;
			this.pageId = pageId;
			this.isPage = true;
		}
		
		public void ShowDialog()
		{
			PrintExportDialogEx dlg=null;
			// Page mode always uses the Html exporter type.
			if(isPage)
				dlg = new PrintExportDialogEx(this.folderId, this.pageId, PrintExporterType.Html);
			else
				dlg = new PrintExportDialogEx(this.folderId, this.reportContextId, this.defaultTemplateId, this.outputHandlers, this.exportViews); 
			// The handlers are attached before Show, so requests can arrive before the context
			// exists. The null checks cover this.
			dlg.DownloadHanlder = this.OnDialogDownload;
			dlg.SendEmailHandler = this.OnDialogSendEmail;
			dlg.PrintHandler = this.OnDialogPrint;
            dlg.Show();
            // The dialog is shown before the print context exists; the handlers do nothing
            // until this thread has assigned the completed printContext.
            SilverDispatcher.StartThread(() =>
		                                 {
				// Built in a local and stored in the field only after ContextId is filled, so the
				// handlers never see a partly built context.
				PrintContextEx printContext = new PrintContextEx();
				printContext.FolderId = this.folderId;
				if (isPage)
				{
					printContext.IsPage = this.isPage;
					printContext.RegistrationId = this.pageId;
				}
				else
				{
					printContext.ReportContextId = this.reportContextId;
					printContext.ViewToExport = this.defaultViewName;
					printContext.TemplateId = this.defaultTemplateId;
					printContext.OutputHandlers = outputHandlers;
					printContext.Views = exportViews;
				}
				IPrintExportService client = new PrintExportService();
				printContext.ContextId = client.BuildRuntimePrintContext(SilverServices.Context, printContext);
				this.printContext = printContext;
				// The context is stored even when the service returns no id. In that case only the
				// dialog's ContextId stays unset.
				if (!String.IsNullOrEmpty(printContext.ContextId))
				{
					dlg.ContextId = printContext.ContextId;
				}
            });
		}

		private void OnDialogDownload()
		{
			if (printContext == null) return;
			// Each request creates a fresh exporter set for just one output mode.
			new PrintExporterEx<T>(printContext) { ForDownload = true }.Start(exporterParam);
		}

		private void OnDialogSendEmail()
		{
			if (printContext == null) return;
			new PrintExporterEx<T>(printContext) { ForEmail = true }.Start(exporterParam);
		}

		private void OnDialogPrint()
		{
			if (printContext == null) return;
			new PrintExporterEx<T>(printContext) { ForPrint = true }.Start(exporterParam);
		}
    }

	/// <summary>
	/// Builds no context up front. The dialog supplies PrintExportSettings, and each handler
	/// returns whether it accepted the request.
	/// </summary>
	public sealed class PrintExportController<T>
	{
        private string folderId;
		private string reportContextId;
		private string pageId;
		private Tuple<string,string>[] views;
		private Tuple<string, string> selectedView;
		private PrintExporterType defaultExportType;
		private T exporterParam;
		private bool isPage = false;
		private PrintExportDialog dialog = null;
		
		public PrintExportController(T exporterParam, string folderId, string pageId, PrintExporterType defaultType = PrintExporterType.Html)
		{
            this.exporterParam = exporterParam;
			this.defaultExportType = defaultType;
            this.folderId = folderId;
			this.pageId = pageId;
			this.isPage = true;
		}

		public PrintExportController(T exporterParam, string reportContextId, Tuple<string, string>[] views, PrintExporterType defaultType = PrintExporterType.Html)
            :this(exporterParam, string.Empty, string.Empty, defaultType)
		{
            if (String.IsNullOrWhiteSpace(reportContextId))
                throw new ArgumentNullException("reportContextId");

			this.reportContextId = reportContextId;
			// A null or empty views array becomes a single "Default" view whose second value is
			// empty.
			this.views = views != null && views.Length > 0 ? views : new [] { new Tuple<string, string>("Default", string.Empty) };
			this.isPage = false;
		}

		/// <summary>
		/// Same as the constructor above, plus a preselected view that may be null.
		/// </summary>
		public PrintExportController(T exporterParam, string reportContextId, Tuple<string, string>[] views, Tuple<string,string> selectedView, PrintExporterType defaultType = PrintExporterType.Html) : this(exporterParam, string.Empty, string.Empty, defaultType)
		{
			if (String.IsNullOrWhiteSpace(reportContextId))
				throw new ArgumentNullException("reportContextId");

			this.reportContextId = reportContextId;
			this.views = views != null && views.Length > 0 ? views : new[] { new Tuple<string, string>("Default", string.Empty) };
			this.selectedView = selectedView;
			this.isPage = false;
		}
				
		public void ShowDialog()
		{
			// Each controller opens at most one dialog. The field is never cleared, so later calls
			// do nothing.
			if (dialog != null) return;
			if(isPage)
				dialog = new PrintExportDialog(this.folderId, this.pageId, this.defaultExportType);
			else
				dialog = new PrintExportDialog(this.folderId, this.reportContextId, this.views, this.selectedView, this.defaultExportType);
			dialog.ShouldDownload += this.OnDialogShouldDownload;
			dialog.ShouldSendEmail += this.OnDialogShouldSendEmail;
			dialog.ShouldPrint += this.OnDialogOnShouldPrint;
			dialog.Show();
		}

		private bool OnDialogOnShouldPrint(PrintExportSettings exportSettings)
		{
			// Exporters get the dialog's selected view and folderId. In report mode folderId is
			// empty.
			new PrintExporter<T>(exportSettings, exportSettings.SelectedView, folderId) { ForPrint = true }.Start(this.exporterParam);
			return true;
		}

		private bool OnDialogShouldDownload(PrintExportSettings exportSettings)
		{
			new PrintExporter<T>(exportSettings, exportSettings.SelectedView, folderId) { ForDownload = true }.Start(this.exporterParam);
			return true;
		}

		private bool OnDialogShouldSendEmail(PrintExportSettings exportSettings)
		{
			// HTML output cannot be emailed: a warning is shown and false is returned. Any other
			// type starts an exporter and returns true.
			if (exportSettings.ExportType == PrintExporterType.Html)
			{
				Dialogs.MessageDialog.Warn("You cannot send html output in email.");
				return false;
			}
			else
			{
				new PrintExporter<T>(exportSettings, exportSettings.SelectedView, folderId) { ForEmail = true }.Start(this.exporterParam);
				return true;
			}
		}
	}
}
