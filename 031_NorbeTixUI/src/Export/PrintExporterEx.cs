/*
 * Drives a print export from the client. Start shows a progress popup on the UI thread and runs
 * DoWork on a background thread. DoWork collects runtime component data, starts a server export
 * job and polls it until it completes. It then hands the result to download, email or print
 * handling, according to the flags. The UI thread and the worker thread share the notification
 * flag and the service client, and each UI step is marshalled through SilverDispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Workers;
using TorveNor.Design.Page;
using System.Windows;
using System.Threading;
using System.IO;
using System.Windows.Browser;
using TorveNor.SL;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Windows.Markup;


namespace NorbeTix.UI.Export
{
    /// <summary>
    /// This class will provide helper functions for performing 
    /// a print export call
    /// </summary>
   
    public sealed class PrintExporterEx<T>
    {
        /// <summary>
        /// ForEmail, ForPrint and ForDownload are independent, so one export can feed several
        /// outputs in turn.
        /// </summary>
        private TorveNor.Design.Page.PrintContextEx printContext;
        public bool ForEmail { get; set; }
        public bool ForPrint { get; set; }
        public bool ForDownload { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        public PrintExporterEx(PrintContextEx printContext)
        {
            this.printContext = printContext;
        }
        /// <summary>
        /// A call from a background thread re-sends itself to the UI thread, because the popup has
        /// to be created there. Only ForEmail changes the popup title, so print and download
        /// exports both show "Preparing Print View".
        /// </summary>
        public void Start(T param)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(new Action<T>(Start), param);
            }
            else
            {
                var popup = new NorbeTix.UI.Controls.Workers.BackgroundWorker(false);
                string message = ForEmail ? "Preparing Email View" : "Preparing Print View";
                popup.SetWindowTitle(message);

                popup.Show();
                SilverDispatcher.StartThread(DoWork, popup, param);
            }
        }
        /// <summary>
        /// Set by the Close button while the export runs. When it is true, Download sends a server
        /// notification with the download link instead of showing a link in the closed popup.
        /// </summary>
        bool isNeedToSendNotification = false;
        /// <summary>
        /// Assigned in DoWork, and SendNotification reads it later, so a notification is only
        /// possible after DoWork has created the client.
        /// </summary>
        IPrintExportService printExportServiceClient = null;

        private void ShowCloseButton(IInteractiveBackgroundWorker worker)
        {
            var g = new Grid();
            g.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            g.Margin = new Thickness(0, 10, 0, 10);
            var btn = new Button();
            ThemeManager.SetStyleKey(btn, "Button");
            btn.Content = "Close";
            btn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            btn.Click += (s, a) =>
            {
                // Closing early marks that the user will not see the result in the popup, so the
                // finished export is announced by notification instead.
                this.isNeedToSendNotification = true;
                ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).Close();
            };
            ((Panel)g).Children.Add((UIElement)btn);
            worker.ShowControl((UIElement)g, true);
        }

        private void ShowError(IBackgroundWorker worker, Exception ex)
        {
            // Only the concrete worker type can be closed. Any other worker stays open while the
            // error popup appears.
            if (worker is NorbeTix.UI.Controls.Workers.BackgroundWorker)
                ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).Close();
            SilverErrorPopup.ShowException("Error Exporting", ex.Message, ex);
        }

        /// <summary>
        /// Runs on the background thread. A failure at any step, including the service calls and
        /// the polling, goes to the catch block and is reported on the UI thread.
        /// </summary>
        void DoWork(IInteractiveBackgroundWorker worker, T param)
        {
            try
            {
                SilverDispatcher.Send(this.ShowCloseButton, worker);
                isNeedToSendNotification = false;
                worker.ShowMessage("exporting...");
                Dictionary<string, DataPair[]> runtimeData = null;
                // For a report, the runtime data comes from the parameter alone, as one entry
                // keyed by its ComponentId. If the parameter lacks the interface, runtimeData
                // stays null.
                if (!this.printContext.IsPage)
                {
                    if (param is IPrintExportEx)
                    {
                        IPrintExportEx iPrintExportEx = (IPrintExportEx)param;
                        runtimeData = new Dictionary<string, DataPair[]>();
                        runtimeData.Add(iPrintExportEx.ComponentId, iPrintExportEx.RuntimeData);
                    }
                }
                else
                {
                    // Page data is collected only when the export's folder and page are the ones
                    // shown now and the page's storage id matches the registration id. Otherwise
                    // the job starts with null runtime data.
                    if (this.printContext.FolderId == LocalServicesHelper.NavigationService.CurrentFolderId)
                    {
                        TorveNor.ServiceLayer.Services.Folder.FolderViewData folderViewData = LocalServicesHelper.CachingService.GetFolderViewData(this.printContext.FolderId);
                        TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage portalPage = (from v in (folderViewData != null && folderViewData.Pages != null ? folderViewData.Pages : new TorveNor.ServiceLayer.Services.Folder.ViewPageData[] { }).OfType<TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage>()
                                                                                                where v.ViewPageName == LocalServices.LocalServicesHelper.NavigationService.CurrentPageName
                                                                                                select v).FirstOrDefault();
                        if (portalPage != null && portalPage.ConfigurationStorageID == this.printContext.RegistrationId)
                        {
                            // The component tree is walked on the UI thread, and this thread
                            // blocks on the event until that walk has stored its result.
                            using (var mre = new ManualResetEvent(false))
                            {
                                SilverDispatcher.Send(new Action(() =>
                                {
                                    runtimeData = GetRuntimData();
                                    mre.Set();
                                }));
                                mre.WaitOne();
                            }
                        }
                    }
                }
                printExportServiceClient = new PrintExportService();
                string jobKey = printExportServiceClient.StartExportJobEx(SilverServices.Context, printContext.ContextId, runtimeData);              
                PrintExportJobResult jobResult = null;
                // The job is checked every 500 ms, with the first check after one sleep. The loop
                // exits only by the break once the server reports completion.
                do
                {
                    Thread.Sleep(500);

                    if (printExportServiceClient.IsJobCompleted(SilverServices.Context, jobKey))
                    {
                        jobResult = printExportServiceClient.GetJobResultEx(SilverServices.Context, jobKey, this.ForDownload);
                        break;
                    }

                } while (null == jobResult);

                worker.ShowMessage("exported: " + jobResult.FolderId);
                worker.ShowMessage(string.Empty);

                //Download first in case the print opens a new window, possibly some browsers will block it as a popup and the download won't ever happen
                if (this.ForDownload)
                {
                    SilverDispatcher.Send(() => this.Download(worker, jobResult));
                }

                // Marks the popup as finished and closable, so it stays open to show the download
                // link.
                SilverDispatcher.Send(() => {
                    ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).IsRunning = false;
                    ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).CanClose = true;
                });
                worker.ShowMessage("done.");
                // Email and print each close the popup. The email dialog receives the file name
                // and size, so it takes the file-based send path.
                if (this.ForEmail)
                {
                    SilverDispatcher.Send(() =>
                    {
                        ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).Close();
                        new SendPrintExportAsEmailDialog(jobResult.FolderId, jobResult.FileName, jobResult.FileSize).Show();
                    });
                }
                if (this.ForPrint)
                {
                    SilverDispatcher.Send(() =>
                    {
                        ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).Close();
                        LocalServicesHelper.NavigationService.NavigateToUrl(GetReportPrintUri(jobResult, "print").ToString(), true, false);
                    });
                }
            }
            catch (Exception ex)
            {
                SilverDispatcher.Send(this.ShowError, worker, ex);
            }
        }
        /// <summary>
        /// Re-dispatches itself to the UI thread. When the job returned no file data it does
        /// nothing.
        /// </summary>
        private void Download(IInteractiveBackgroundWorker worker, PrintExportJobResult jobResult)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.Download, worker, jobResult);
            }
            else
            {
                if (jobResult.FileData == null)
                {
                    return;
                }
                if (isNeedToSendNotification)
                {
                    SendNotification(GetReportPrintUri(jobResult, "download"));
                }
                else
                {
                    // Puts a link-styled button in the popup. Clicking it saves the bytes through
                    // a save dialog and then closes the popup, whether or not the file was saved.
                    var panel = new StackPanel();
                    panel.Orientation = Orientation.Horizontal;
                    panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    panel.Margin = new Thickness(0, 10, 0, 0);
                    var hyperlink = new Button();
                    hyperlink.SetTranslationKey("Download...");
                    ThemeManager.SetStyleKey(hyperlink, "ButtonAsLink");
                    hyperlink.Click += (s, a) =>
                    {
                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                        sfd.Filter = "All Files (*.*)|*.*";
                        // With an extension such as "pdf", the filter becomes "pdf File|*.pdf".
                        // Without one, every file type is offered.
                        if (!string.IsNullOrEmpty(jobResult.FileExtension))
                        {
                            sfd.DefaultExt = jobResult.FileExtension;
                            sfd.Filter = string.Format("{0} File|*.{1}", sfd.DefaultExt, sfd.DefaultExt);
                        }

                        sfd.FileName = jobResult.FileName;
                        bool? result = sfd.ShowDialog();

                        // Writes the file only when the dialog returns true. Cancelling returns
                        // false and skips the write.
                        if (result.GetValueOrDefault() && result.HasValue)
                        {
                            using (Stream fileStream = sfd.OpenFile())
                            {
                                fileStream.Write(jobResult.FileData.Contents, 0, jobResult.FileData.Contents.Length);
                            }

                            MessageDialog.Show(string.Format("File {0} saved.", sfd.SafeFileName));
                        }
                        ((NorbeTix.UI.Controls.Workers.BackgroundWorker)worker).Close();
                    };
                    hyperlink.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                    panel.Children.Add(hyperlink);
                    worker.ShowControl(panel, true);
                }
            }
        }
        /// <summary>
        /// Builds the URL from the application's host path up to "silverbin/", with "ZalvoVia"
        /// replaced by "Decisions" and "../" appended, then adds the query, e.g.
        /// "...?reportfolderId=F1&amp;type=pdf&amp;mode=print". FileExtension must not be null.
        /// </summary>
        private Uri GetReportPrintUri(PrintExportJobResult jobResult, string mode)
        {
            UriBuilder currentAppUri = new UriBuilder(Application.Current.Host.Source);
            string uriStub = string.Empty;

            // When the host path has no "silverbin/" segment, the stub stays empty and the URL is
            // built from "../" alone.
            if (currentAppUri.Path.IndexOf("/silverbin/", StringComparison.OrdinalIgnoreCase) > -1)
            {
                uriStub =
                    Application.Current.Host.Source.AbsoluteUri.Substring(0,
                    Application.Current.Host.Source.AbsoluteUri.IndexOf("silverbin/",
                    StringComparison.OrdinalIgnoreCase));
            }
            string printerUri = Path.Combine(uriStub.Replace("ZalvoVia", "Decisions"), "../");
            string ext = jobResult.FileExtension.Replace(".", string.Empty);
            printerUri = string.Format("{0}?reportfolderId={1}&type={2}&mode={3}", printerUri, jobResult.FolderId, ext, mode);
            Uri uri = new Uri(printerUri);

            return uri;
        }
        /// <summary>
        /// Sends the URL to the server on a separate thread, so the UI thread does not wait for the
        /// call.
        /// </summary>
        private void SendNotification(Uri uri)
        {
            SilverDispatcher.StartSafeThread(
            () => this.printExportServiceClient.SendExportCompletedNotification(SilverServices.Context, uri.ToString()));
        }
        /// <summary>
        /// Walks the current page's component tree depth first, using an explicit stack instead of
        /// recursion. It collects the runtime data of each exporting component that has a non-blank
        /// id. An empty or null data array is skipped. Two components with the same id keep the
        /// data of the one visited last. A container whose Children is null is treated as having
        /// none.
        /// </summary>
        private Dictionary<string, DataPair[]> GetRuntimData()
        {
            var res = new Dictionary<string, DataPair[]>();

            var root = LocalServices.LocalServicesHelper.DesignerService.GetCurrentPageRoot();
            if(root!=null)
            {
                var set = new Stack<ISilverFormComponent>();
                set.Push((ISilverFormComponent)root);
                while (set.Count > 0)
                {
                    var cur = set.Pop();
                    if(cur is IPrintExportEx )
                    {
                        var key =  ((IPrintExportEx)cur).ComponentId;
                        if(!string.IsNullOrWhiteSpace(key))
                        {
                            var rData = ((IPrintExportEx)cur).RuntimeData;
                            if(rData!=null && rData.Length>0)
                                res[key] = rData;
                        }
                    }
                    if(cur is ISilverFormContainer)
                    {
                        foreach(var ch in ((ISilverFormContainer)cur).Children ?? new ISilverFormComponent[]{})
                        {
                            set.Push(ch);
                        }
                    }
                }
            }
            return res;
        }
    }
}
