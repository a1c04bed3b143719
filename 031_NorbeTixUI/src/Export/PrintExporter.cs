/*
 * Runs a server-side print or export job for a page or a report and reports its progress in a
 * popup. Start moves to the UI thread, shows a BackgroundWorker popup and hands off to DoWork on
 * another thread. DoWork builds a PrintContext, starts the job and polls it once a second until it
 * gets a result folder id. Depending on ForDownload, ForEmail and ForPrint, it then shows a
 * download link, opens an email dialog or opens a print window. The service client and context
 * that DoWork creates are reused later by SendNotification, and the Close button sets the flag
 * that ShowLink checks.
 */
extern alias wpf;

namespace NorbeTix.UI.Export
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.IO;
	using System.Windows.Controls;
	using System.Windows.Browser;
	using System.Windows;
	using Thickness = wpf::System.Windows.Thickness;
	using System.Windows.Media;
	using System.Windows.Resources;

	using TorveNor.ServiceLayer;
	using TorveNor.Design.Page;
	using TorveNor.Data.ORMapper;
	using TorveNor.ServiceLayer.Services.ContextData;
	using TorveNor.SL;
	using TorveNor.ServiceLayer.Services.Folder;

	using NorbeTix.UI;
	using NorbeTix.UI.Controls;
	using NorbeTix.UI.Controls.Workers;
	using NorbeTix.UI.Themes;

	/// <summary>
	/// The T parameter is only carried from Start into DoWork, which never reads it.
	/// </summary>
	public sealed class PrintExporter<T>
	{
		private PrintExportSettings settings;
		/// <summary>
		/// Compared with the folder currently being navigated to decide whether runtime data is
		/// collected; the job itself uses settings.FolderId.
		/// </summary>
		private string folderId;
		private string selectedView;

		private IPrintExportService printExportServiceClient = null;
		private PrintContext printContext = null;
		/// <summary>
		/// Reset to false when DoWork starts and set to true by the Close button. ShowLink reads it
		/// to send a notification when the popup was closed before the link appeared.
		/// </summary>
		private bool isNeedToSendNotification = false;

		public PrintExporter(PrintExportSettings settings, string selectedView, string folderId)
		{
			if (settings == null) throw new ArgumentNullException("settings");
			this.settings = settings;
			this.folderId = folderId;
			this.selectedView = selectedView;
			this.ForEmail = false;
		}

		public bool ForEmail { get; set; }
		public bool ForPrint { get; set; }
		public bool ForDownload { get; set; }

		public void Start(T param)
		{
			// Re-enters Start on the UI thread, because the popup must be created there.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<T>(Start, param);
				return;
			}

			BackgroundWorker worker = new BackgroundWorker(false);
			string titleVal;

			if (!ForEmail)
			{
				// For example, a PDF export gives the title "Preparing PDF Print View"; downloads
				// use this title too.
				titleVal = "Preparing " + settings.ExportType.ToString().ToUpper() + " Print View";
			}
			else
			{
				titleVal = "Preparing " + settings.ExportType.ToString().ToUpper() + " Email View";
			}

			worker.SetWindowTitle(titleVal);
			worker.Show();
			SilverDispatcher.StartThread(DoWork, worker, param);
		}

		private void DoWork(NorbeTix.UI.Workers.IInteractiveBackgroundWorker worker, T param)
		{
			try
			{
				// The Close button is added before polling starts, so the user can dismiss the
				// popup while the job is still running.
				SilverDispatcher.Send(ShowCloseButton, worker);
				isNeedToSendNotification = false;

				worker.ShowMessage("generating " + settings.ExportType.ToString().ToLower() + "...");
				worker.ShowMessage("exporting...");

				printContext = new PrintContext();
				printContext.FolderId = settings.FolderId;
				printContext.RuntimeData = null;

				// A report puts PageOrReportContextId into ReportContextId, while a page puts it
				// into RegistrationId and leaves the report fields empty.
				if (!settings.IsPage)
				{
					printContext.ReportContextId = settings.PageOrReportContextId;
					printContext.SelectedView = settings.SelectedView;
					printContext.RegistrationId = string.Empty;
				}
				else
				{
					printContext.ReportContextId = string.Empty;
					printContext.SelectedView = string.Empty;
					printContext.RegistrationId = settings.PageOrReportContextId;

					// Runtime values are collected only when the page being exported is the one on
					// screen: same folder, current page name and matching storage id. Otherwise
					// RuntimeData stays null.
					if (folderId == NorbeTix.UI.LocalServices.LocalServicesHelper.NavigationService.CurrentFolderId)
					{
						var currentFolderView = NorbeTix.UI.LocalServices.LocalServicesHelper.CachingService.GetFolderViewData(folderId);
						var currentPage = (currentFolderView?.Pages ?? new ViewPageData[0]).OfType<SilverlightPortalPage>().FirstOrDefault(p => p.ViewPageName == NorbeTix.UI.LocalServices.LocalServicesHelper.NavigationService.CurrentPageName);
						if (currentPage != null && currentPage.ConfigurationStorageID == printContext.RegistrationId)
						{
							Dictionary<string, DataPair[]> runtimeData = null;
							// The component tree is walked inside the dispatcher call, and the
							// value is read back after Send returns.
							SilverDispatcher.Send(() =>
							{
								runtimeData = GetRuntimData();
							});
							printContext.RuntimeData = runtimeData;
						}
					}
				}
				printContext.TemplateId = settings.PrintTemplateId;
				printContext.PageOrientation = settings.PageOrientation;
				printContext.PageSize = settings.PageSize;
				// Any export type other than Html, XLS or CSV is sent as PDF.
				if (settings.ExportType == PrintExporterType.Html) printContext.ExportType = PrintContextType.Html;
				else if (settings.ExportType == PrintExporterType.XLS) printContext.ExportType = PrintContextType.Excel;
				else if (settings.ExportType == PrintExporterType.CSV) printContext.ExportType = PrintContextType.CSV;
				else printContext.ExportType = PrintContextType.PDF;

				printExportServiceClient = new PrintExportService();
				var jobId = printExportServiceClient.StartExportJob(SilverServices.Context, printContext);

				// The loop ends only when IsJobCompleted reports true or a call throws; there is
				// no timeout. It exits through break even if the returned id is blank.
				Thread.Sleep(1000);

				string reportFolderId = string.Empty;
				do
				{
					if (printExportServiceClient.IsJobCompleted(SilverServices.Context, jobId))
					{
						reportFolderId = printExportServiceClient.GetJobResult(SilverServices.Context, jobId);
						break;
					}

					Thread.Sleep(1000);

				} while (string.IsNullOrWhiteSpace(reportFolderId));

				worker.ShowMessage(string.Format("exported: {0}", reportFolderId));
				worker.ShowMessage(string.Empty);

				if (ForDownload)
				{
					SilverDispatcher.Send(ShowLink, worker, reportFolderId);
				}

				// Marks the popup as idle and closable, so it stays open to show the link or
				// messages.
				Action finish = () =>
				{
					((BackgroundWorker)worker).IsRunning = false;
					((BackgroundWorker)worker).CanClose = true;
				};

				SilverDispatcher.Send(finish);

				worker.ShowMessage("done.");

				// ForEmail and ForPrint are checked independently; each closes the popup before
				// opening its own window.
				if (ForEmail)
				{
					Action showEmailDialog = () =>
					{
						((BackgroundWorker)worker).Close();
						SendPrintExportAsEmailDialog popup = new SendPrintExportAsEmailDialog(reportFolderId, settings.ExportType);
						popup.Show();
					};
					SilverDispatcher.Send(showEmailDialog);
				}

				if (ForPrint)
				{
					Action showPrintWindow = () =>
					{
						((BackgroundWorker)worker).Close();
						HtmlPage.Window.Navigate(GetReportPrintUri(reportFolderId, "print"), "_blank");
					};
					SilverDispatcher.Send(showPrintWindow);
				}
			}
			catch (Exception ex)
			{
				// Any failure in the job, polling or UI steps closes the popup and shows the error
				// instead.
				SilverDispatcher.Send(ShowError, worker, ex);
			}
		}

		/// <summary>
		/// Walks the designer's current page tree depth-first with an explicit stack. Each
		/// component that has a non-blank ComponentId and non-empty RuntimeData is stored under
		/// that id, and a later duplicate id overwrites an earlier one. A null root gives an empty
		/// dictionary.
		/// </summary>
		private Dictionary<string, DataPair[]> GetRuntimData()
		{
			Dictionary<string, DataPair[]> result = new Dictionary<string, DataPair[]>();
			var page = NorbeTix.UI.LocalServices.LocalServicesHelper.DesignerService.GetCurrentPageRoot();
			if (page != null)
			{
				var stack = new Stack<NorbeTix.UI.Core.FormDesignerModel.ISilverFormComponent>();
				stack.Push(page);
				while (stack.Count > 0)
				{
					var it = stack.Pop();

					if (it is TorveNor.Design.Page.IPrintExportEx)
					{
						var id = ((IPrintExportEx)it).ComponentId;
						if (!string.IsNullOrWhiteSpace(id))
						{
							var component = ((IPrintExportEx)it).RuntimeData;
							if (component != null && component.Length > 0)
								result[id] = component;
						}
					}

					if (it is NorbeTix.UI.Core.FormDesignerModel.ISilverFormContainer)
					{
						var container = ((NorbeTix.UI.Core.FormDesignerModel.ISilverFormContainer)it);
						// Null Children is treated as empty; pushing the children means the last
						// child is visited first.
						foreach (var child in container.Children ?? new NorbeTix.UI.Core.FormDesignerModel.ISilverFormComponent[0])
						{
							stack.Push(child);
						}
					}
				}
			}

			return result;
		}

		private void ShowCloseButton(NorbeTix.UI.Workers.IInteractiveBackgroundWorker worker)
		{
			Grid panel = new Grid();
			panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			panel.Margin = new Thickness(0, 10, 0, 10);

			Button cancelButton = new Button();
			ThemeManager.SetStyleKey(cancelButton, "Button");
			cancelButton.Content = "Close";
			cancelButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			cancelButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
			// Sets the flag before closing, so ShowLink can still notify about the result.
			cancelButton.Click += (s, a) => { isNeedToSendNotification = true; ((BackgroundWorker)worker).Close(); };
			panel.Children.Add(cancelButton);

			worker.ShowControl(panel, true);
		}

		private void ShowLink(NorbeTix.UI.Workers.IInteractiveBackgroundWorker worker, string folderId)
		{
			// Called from DoWork's thread, so this hops to the UI thread before building controls.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(ShowLink, worker, folderId);
				return;
			}

			Uri uri = GetReportPrintUri(folderId, "download");

			StackPanel panel = new StackPanel();
			panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
			panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			panel.Margin = new Thickness(0, 10, 0, 0);

			Button saveLinkButton = new Button();
			LocalServices.TranslationHelper.SetTranslationKey(saveLinkButton, "Download Exported Page");
			ThemeManager.SetStyleKey(saveLinkButton, "ButtonAsLink");
			ToolTipService.SetToolTip(saveLinkButton, uri.ToString());
			// Opens the download in a new browser window, then closes the popup.
			saveLinkButton.Click += (s, a) => { HtmlPage.Window.Navigate(uri, "_blank"); ((BackgroundWorker)worker).Close(); };
			saveLinkButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			panel.Children.Add(saveLinkButton);

			worker.ShowControl(panel, true);

			// Only when the user closed the popup before the link appeared is the link URL passed
			// to the service as a notification.
			if(isNeedToSendNotification)
				SendNotification(uri.ToString());
		}

		private Uri GetReportPrintUri(string folderId, string mode)
		{
			UriBuilder url = new UriBuilder(Application.Current.Host.Source);
			string sitepath = string.Empty;
			// Without a silverbin segment in the path, sitepath stays empty.
			if (url.Path.IndexOf("/silverbin/", StringComparison.OrdinalIgnoreCase) > -1)
			{
				sitepath = Application.Current.Host.Source.AbsoluteUri.Substring(0, Application.Current.Host.Source.AbsoluteUri.IndexOf("silverbin/", StringComparison.OrdinalIgnoreCase));
			}

			string type = string.Empty;
			// XLS and any other remaining type map to xlsx.
			if (settings.ExportType == PrintExporterType.Html) type = "html";
			else if (settings.ExportType == PrintExporterType.PDF) type = "pdf";
			else if (settings.ExportType == PrintExporterType.CSV) type = "csv";
			else type = "xlsx";

			string reportURL = Path.Combine(sitepath.Replace("ZalvoVia", "Decisions"), "../");
			reportURL = string.Format("{0}?reportfolderId={1}&type={2}&mode={3}", reportURL, folderId, type, mode);
			Uri uri = new Uri(reportURL);
			return uri;
		}

		private void SendNotification(string url)
		{
			// Runs off the UI thread and reuses the client and context that DoWork created.
			SilverDispatcher.StartSafeThread(() => {
				printExportServiceClient.SendPrintNotification(SilverServices.Context, url, printContext);
			});
		}

		private void ShowError(NorbeTix.UI.Workers.IBackgroundWorker worker, Exception ex)
		{
			// If the worker is not a BackgroundWorker, only the error popup is shown; for PDF its
			// title reads "Error Exporting PDF".
			BackgroundWorker popup = worker as BackgroundWorker;
			if (popup != null) popup.Close();
			SilverErrorPopup.ShowException("Error Exporting " + settings.ExportType.ToString().ToUpper(), ex.Message, ex);
		}
	}
}
