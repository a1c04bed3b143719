/*
 * Runs report print and export work as background jobs and delivers the resulting files by
 * download, email or pop-up notification. StartJob and StartJobEx store a PrintExportJob under a
 * new GUID in a static table and queue the work on the thread pool. The worker restores the
 * caller's user context and culture, records the result or exception, marks the job finished and
 * sends a "done" client event. Clients poll IsJobCompleted, then fetch the outcome once with
 * GetJobResult or GetJobResultEx, which remove the entry. Export files go into a per-export
 * subfolder of the Report folder below the base directory, and print dialog state lives in a
 * PrintContextEx registered as a context provider.
 */
using System;
using System.IO;
using System.Linq;
using Rebex.Mail;
using System.Text;
using Aspose.Cells;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report.OutputTemplate;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Notification;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// The public instance methods take the caller's context first and mostly hand off to static
    /// helpers, so the job table, the folder rules and the template lookup are shared by every
    /// instance and by the thread-pool workers.
    /// </summary>
    [LogMethodException]
    [AutoRegisterService("Print Export Service", typeof(IPrintExportService))]
    [RegisterUser]
    [RecordReplay]
    [HoldEvents]
    [LogCallStart]
    [LogCallEnd]
    public sealed class PrintExportService : AuthenticatedService, IPrintExportService, IInitializableService, IInitializable
    {

        /// <summary>
        /// Shared by the static workers, which log job failures at Info level before storing them
        /// on the job.
        /// </summary>
        private static Log log = new Log("PrintExportService");

        /// <summary>
        /// Maps job id (a GUID string) to its job. Entries are added when a job starts and removed
        /// only when a result is fetched, so a job whose result is never fetched stays in the
        /// table.
        /// </summary>
        private static SyncDictionary<string, PrintExportJob> jobs = new SyncDictionary<string, PrintExportJob>();

        /// <summary>
        /// The context argument is not used; completion depends only on the job id.
        /// </summary>
        public bool IsJobCompleted(AbstractUserContext context, string exportJobId)
        {
            return IsJobCompleted(exportJobId);
        }

        /// <summary>
        /// Returns the job's Finished flag. It throws for an unknown id, and also for an id whose
        /// result was already fetched, because fetching removes the entry.
        /// </summary>
        internal static bool IsJobCompleted(string exportJobId)
        {
            if (jobs.ContainsKey(exportJobId))
            {
                return jobs[exportJobId].Finished;
            }
            throw new InvalidOperationException("Print job id not found.");
        }

        /// <summary>
        /// One-shot fetch for jobs started by StartJob. The entry is removed before a stored
        /// failure is rethrown, so any second call for the same id throws "not found". Calling
        /// before Finished is set removes the job while Result is still null, which is why callers
        /// poll IsJobCompleted first.
        /// </summary>
        public string GetJobResult(AbstractUserContext context, String exportJobId)
        {
            if (jobs.ContainsKey(exportJobId))
            {
                var job = jobs[exportJobId];

                jobs.Remove(exportJobId);

                // A failure caught on the worker thread reaches the caller here instead of being
                // lost on the pool thread.
                if (job.Exception != null)
                    throw job.Exception;

                return job.Result;
            }

            throw new InvalidOperationException("Print job id not found.");
        }

        /// <summary>
        /// The context argument is not used; the static overload does the work.
        /// </summary>
        public PrintExportJobResult GetJobResultEx(AbstractUserContext context, string exportJobId, bool forDownload)
        {
            return GetJobResult(exportJobId, forDownload);
        }

        /// <summary>
        /// One-shot fetch for jobs started by StartJobEx, with the same removal rule as the string
        /// overload. It also throws when the job finished without a file. With forDownload false,
        /// only metadata is returned, and the folder id can later be passed to the email methods.
        /// </summary>
        internal static PrintExportJobResult GetJobResult(string exportJobId, bool forDownload)
        {
            if (jobs.ContainsKey(exportJobId))
            {
                var job = jobs[exportJobId];

                jobs.Remove(exportJobId);

                if (job.Exception != null)
                    throw job.Exception;
                if (job.FileInfoData == null)
                    throw new InvalidOperationException("Print job didn't produced any output.");
                // The folder id is the last segment of the file's directory, which is the id
                // GetExportFolderId generated. For example, a DirectoryName ending in "Report/abc"
                // gives FolderId "abc".
                string folderId = job.FileInfoData.DirectoryName.Split(Path.DirectorySeparatorChar).LastOrDefault();
                return new PrintExportJobResult
                {
                    FolderId = folderId,
                    FileData = forDownload ? FileData.ReadFileData(job.FileInfoData.FullName) : null,
                    FileName = job.FileInfoData.FileName,
                    FileExtension = job.FileInfoData.FileExtension,
                    FileSize = job.FileInfoData.Length
                };
            }

            throw new InvalidOperationException("Print job id not found.");
        }

        /// <summary>
        /// Returns the new job id at once while the action runs on a pool thread. The job is added
        /// to the table before queuing, so a poll or a fast-finishing worker always finds it.
        /// </summary>
        private string StartJob(Func<string> action)
        {
            var result = Guid.NewGuid().ToString();
            // The user context is captured on the calling thread because the pool thread does not
            // carry it; RunJob registers it again there.
            var j = new PrintExportJob{ Id = result, Context = UserContextHolder.GetCurrent() };
            jobs.Add(result, j);
            // The account id is read here for the completion event. The current context must have
            // an account, or this line throws before anything is queued.
            string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;

            ThreadPool.QueueUserWorkItem(RunJob, new Tuple<Func<string>, PrintExportJob, string>(action, j, accountId));

            return result;
        }

        /// <summary>
        /// Same flow as StartJob, except the action returns a FileInfoData that
        /// GetJobResult(string, bool) later turns into a PrintExportJobResult.
        /// </summary>
        internal static string StartJobEx(Func<FileInfoData> action)
        {
            var result = Guid.NewGuid().ToString();
            var j = new PrintExportJob { Id = result, Context = UserContextHolder.GetCurrent() };
            jobs.Add(result, j);
            string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;

            ThreadPool.QueueUserWorkItem(RunJobEx, new Tuple<Func<FileInfoData>, PrintExportJob, string>(action, j, accountId));

            return result;
        }

        /// <summary>
        /// Thread-pool body for string jobs. It returns silently if the state has the wrong shape.
        /// The action's exception is stored instead of thrown, and Finished is set on both success
        /// and failure, so polling always ends.
        /// </summary>
        private static void RunJob(object state)
        {
            var tuple = state as Tuple<Func<string>, PrintExportJob, string>;

            if (tuple == null || tuple.Item2 == null)
                return;

            var action = tuple.Item1;
            var job = tuple.Item2;
            var accountID = tuple.Item3;

            try
            {
                // Registering the captured context makes the action, and EnsureThreadCulture
                // below, see the caller's account instead of whatever the pool thread last held.
                if (job.Context != null)
                    UserContextHolder.Register(job.Context);
                // Runs inside the try, so a culture failure fails the job rather than escaping the
                // pool thread.
                EnsureThreadCulture();
                job.Result = action();
            }
            catch (Exception e)
            {
                job.Exception = e;
                log.Info(e, "Error in run job");
            }
            // Finished is set only after Result or Exception has been assigned.
            job.Finished = true;
            
            // The event carries the job id so the client can match it to the id StartJob returned;
            // without an account id, no event is sent and the client must poll.
            if (!string.IsNullOrWhiteSpace(accountID))
                ClientEventsService.SendEvent(accountID, job.Id, new ObjectPlatformEvent("done"));
        }

        /// <summary>
        /// Mirror of RunJob for file-producing jobs; the only difference is that the action's
        /// return value goes to FileInfoData.
        /// </summary>
        private static void RunJobEx(object state)
        {
            var tuple = state as Tuple<Func<FileInfoData>, PrintExportJob, string>;

            if (tuple == null || tuple.Item2 == null)
                return;

            var job = tuple.Item2;
            var accountID = tuple.Item3;

            try
            {
                if (job.Context != null)
                    UserContextHolder.Register(job.Context);
                EnsureThreadCulture();
                job.FileInfoData = tuple.Item1();
            }
            catch (Exception e)
            {
                job.Exception = e;
                log.Info(e, "Error in run job");
            }
            job.Finished = true;

            if (!string.IsNullOrWhiteSpace(accountID))
                ClientEventsService.SendEvent(accountID, job.Id, new ObjectPlatformEvent("done"));
        }

        /// <summary>
        /// Sets the thread's formatting and UI culture from the account's UserCulture. It falls
        /// back to the portal's InstanceDefaultCulture; if neither is available, the thread culture
        /// is left unchanged. For example, a UserCulture of "fr-FR" makes both cultures fr-FR.
        /// </summary>
        private static void EnsureThreadCulture()
        {
            CultureInfo culture = null;

            // Any failure here, such as a missing account or an unknown culture name, is swallowed
            // so the portal default can be tried.
            try
            {
                culture = new CultureInfo(UserContextHolder.GetCurrent().GetAccount().UserCulture);
            }
            catch
            {
                // ignored
            }

            if (culture == null)
            {
                var settings = PortalSettingsService.GetInternalPortalSettings();
                // This fallback is outside the try, so an unknown instance default culture throws
                // to the caller, which inside RunJob fails the job.
                culture = settings == null || string.IsNullOrWhiteSpace(settings.InstanceDefaultCulture) ? null : new CultureInfo(PortalSettingsService.GetInternalPortalSettings().InstanceDefaultCulture);
            }

            if (culture != null)
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// Returns the size of an existing export's report file, looking for report.xlsx first and
        /// then report.pdf, so the xlsx wins when both exist. The folder is not created, and a
        /// missing file throws.
        /// </summary>
        public long GetExportedFileSize(AbstractUserContext context, string exportFolderId)
        {
            string exportPath;
            // GetExportFolderId also rejects ids that resolve outside the Report folder, throwing
            // before any file check.
            GetExportFolderId(out exportPath, exportFolderId, false);
            var filePath = string.Empty;
            if (!File.Exists(filePath = Path.Combine(exportPath, "report.xlsx")))
            {
                if (!File.Exists(filePath = Path.Combine(exportPath, "report.pdf")))
                {
                    filePath = string.Empty;
                }
            }
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new InvalidOperationException("Exported file not found.");
            }
            var file = new FileInfo(filePath);
            return file.Length;
        }

        /// <summary>
        /// Emails the existing report.xlsx or report.pdf from an export folder, with the current
        /// account's address as sender. All validation of the recipient and attachment names
        /// happens before the export file is looked up, and any failure aborts the send.
        /// </summary>
        public void SendExportedFileInEmail(AbstractUserContext context, string exportedFolderId, SimpleEmail emailInfo)
        {
            var mailMessage = new MailMessage();
            
            if (String.IsNullOrEmpty(emailInfo.To))
                throw new LoggedException("<To> Address must be specified");

            mailMessage.From.Add(context.GetAccount().EmailAddress);
            mailMessage.To.Add(emailInfo.To);
            mailMessage.Subject = emailInfo.Subject;

            // An HTML body takes priority and is reduced to its inner body content; the text body
            // is used only when the HTML is blank.
            if (!string.IsNullOrWhiteSpace(emailInfo.HtmlBody))
                mailMessage.BodyHtml = StringUtils.GetBodyInnerHtml(emailInfo.HtmlBody);
            else
                mailMessage.BodyText = emailInfo.TextBody;

            // A null attachment list counts as none, but a single unnamed attachment rejects the
            // whole message.
            foreach (var fileData in emailInfo.Attachments ?? new FileData[0])
            {
                if (String.IsNullOrEmpty(fileData.FileName))
                    throw new LoggedException("Attachment file name was not specified");

                mailMessage.Attachments.Add(new Attachment(new MemoryStream(fileData.Contents), fileData.FileName));
            }

            string exportPath;
            GetExportFolderId(out exportPath, exportedFolderId, false);
            var filePath = string.Empty;
            if (!File.Exists(filePath = Path.Combine(exportPath, "report.xlsx")))
            {
                if (!File.Exists(filePath = Path.Combine(exportPath, "report.pdf")))
                {
                    filePath = string.Empty;
                }
            }
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new InvalidOperationException("Exported file not found.");
            }
            // The export file is attached last, by path, after the caller's own attachments.
            mailMessage.Attachments.Add(new Attachment(filePath));

            MailHelper.SendEmailMessage(mailMessage);
        }

        /// <summary>
        /// Emails a named file from an export folder. The folder must exist and the resolved path
        /// must stay inside it, both checked before the message is built. For example, fileName
        /// "../other/a.xlsx", or a rooted path that Path.Combine returns unchanged, resolves
        /// outside the folder and is rejected.
        /// </summary>
        public void SendPrintContextOutputFileInEmail(AbstractUserContext context, string folderId, string fileName, SimpleEmail emailInfo)
        {
            string exportPath;
            GetExportFolderId(out exportPath, folderId, false);

            if (!Directory.Exists(exportPath))
                throw new InvalidOperationException("Export folder not found.");

            var filePath = Path.Combine(exportPath, fileName);

            if (!IsInsideFolder(exportPath, filePath) || !File.Exists(filePath))
                throw new InvalidOperationException("Exported file not found.");

            // Logged at Warn level so the sender address shows up in logs at the default level.
            log.Warn("Getting ready to send report email as: {0}", context.GetAccount().EmailAddress);
            var mailMessage = new MailMessage();

            if (string.IsNullOrEmpty(emailInfo.To))
                throw new LoggedException("<To> Address must be specified");

            mailMessage.From.Add(context.GetAccount().EmailAddress);
            mailMessage.To.Add(emailInfo.To);
            mailMessage.Subject = emailInfo.Subject;

            if (!string.IsNullOrWhiteSpace(emailInfo.HtmlBody))
                mailMessage.BodyHtml = StringUtils.GetBodyInnerHtml(emailInfo.HtmlBody);
            else
                mailMessage.BodyText = emailInfo.TextBody;

            foreach (var fileData in emailInfo.Attachments ?? new FileData[0])
            {
                if (String.IsNullOrEmpty(fileData.FileName))
                    throw new LoggedException("Attachment file name was not specified");

                mailMessage.Attachments.Add(new Attachment(new MemoryStream(fileData.Contents), fileData.FileName));
            }

            mailMessage.Attachments.Add(new Attachment(filePath));

            MailHelper.SendEmailMessage(mailMessage);
        }

        #region Print Dialog

        /// <summary>
        /// Returns the print context registered under the id, or null.
        /// </summary>
        public PrintContextEx GetPrintContextEx(AbstractUserContext context, string printContextId)
        {
            return GetPrintContextById(printContextId);
        }

        /// <summary>
        /// Resolves a registered provider to its PrintContextEx. It returns null for an empty id,
        /// no provider, or a target of another type. The provider must be a
        /// ReflectionContextProvider, or the cast throws.
        /// </summary>
        private static PrintContextEx GetPrintContextById(string printContextId)
        {
            PrintContextEx printContext = null;
            if (!string.IsNullOrEmpty(printContextId))
            {
                IContextProvider provider = ContextProviderRegistration.Get(printContextId, true, true, false);
                if (provider != null)
                {
                    ReflectionContextProvider reflectionContextProvider = (ReflectionContextProvider)provider;
                    if (reflectionContextProvider != null)
                    {
                        printContext = reflectionContextProvider.Target as PrintContextEx;
                    }
                }
            }

            return printContext;
        }

        /// <summary>
        /// Queues GenericExportEx as a file job. The lambda captures the arguments, and the
        /// returned id is used with IsJobCompleted and GetJobResultEx.
        /// </summary>
        public string StartExportJobEx(AbstractUserContext context, string printContextId, Dictionary<string, DataPair[]> runtimeData)
        {
            return StartJobEx(() => GenericExportEx(context, printContextId, runtimeData));
        }

        public string BuildRuntimePrintContext(AbstractUserContext context, PrintContextEx printContext)
        {
            return GetRunTimePrintContextId(context, printContext);
        }

        /// <summary>
        /// Builds a print context for a stored report context, using the report context's output
        /// flows as handlers and the filtered view list. It returns the registered context id. The
        /// report context must exist, since its OutputFlowReferences are read without a null check.
        /// </summary>
        public string BuildReprotPrintContext(AbstractUserContext context, string folderId, string reportContextId, string defaultExcelTemplateId, string[] selectedReportViews)
        {
            var reportContext= ReportViewContextStorage.GetById(reportContextId);
            var printContext = new PrintContextEx();
            printContext.ReportContextId = reportContextId;
            printContext.FolderId = folderId;
            printContext.TemplateId = defaultExcelTemplateId;
            printContext.OutputHandlers = reportContext.OutputFlowReferences;
            printContext.Views = GetPrintViews(reportContextId, selectedReportViews);

            return GetRunTimePrintContextId(context, printContext);
        }

        /// <summary>
        /// Maps display names to ReportView values, keeping a view only if the report context has
        /// it; "Data" needs no capability. Output order is fixed, not input order:
        /// ["Matrix","Data"] with a matrix gives [Data, Matrix]. An unknown context id gives an
        /// empty array.
        /// </summary>
        private static ReportView[] GetPrintViews(string contextId, string[] SelectedReportViews) 
        {
            var result = new List<ReportView>();
            var reportContext = ReportViewContextStorage.GetById(contextId);
            if (reportContext != null)
            {
                var viewNames = SelectedReportViews;
                if (SelectedReportViews.Contains("Data"))
                {
                    result.Add(ReportView.Data);
                }
                if (viewNames.Contains("Hierarchical View") && reportContext.HasHierarchicalView )
                {
                    result.Add(ReportView.HierarchicalView);
                }
                if (viewNames.Contains("Matrix") && reportContext.HasMatrix)
                {
                    result.Add(ReportView.Matrix);
                }
                if (viewNames.Contains("Text List") && reportContext.HasTextSummary)
                {
                    result.Add(ReportView.Text);
                }
                if (viewNames.Contains("Rich Text") && reportContext.HasBlurbSummary)
                {
                    result.Add(ReportView.Blurb);
                }
                if (viewNames.Contains("Layout Based View") && reportContext.ShowCellsTemplate)
                {
                    result.Add(ReportView.Cells);
                }
                if (viewNames.Contains("Calendar") && reportContext.HasCalendar)
                {
                    result.Add(ReportView.Calendar);
                }
                // Charts also need at least one chart name, not just the HasCharts flag.
                if (viewNames.Contains("Charts") && reportContext.HasCharts && reportContext.ChartNames.IsNotEmpty())
                {
                    result.Add(ReportView.Charts);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Fills the output choices, registers the context as a provider and stores the new id on
        /// it. When editing completes, the provider is unregistered and ContextId is cleared, so
        /// the id is valid only until then. Each call registers a new provider.
        /// </summary>
        internal static string GetRunTimePrintContextId(AbstractUserContext context, PrintContextEx printContext)
        {
            SetPrintContextExportData(context, printContext);
            ReflectionContextProvider provider = new ReflectionContextProvider(printContext);
            printContext.ContextId = ContextProviderRegistration.RegisterContext(provider);
            // Unregisters by the sender's ContextID, which is the id assigned just above.
            provider.AfterEditComplete += (sender, args) =>
            {
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                printContext.ContextId = null;
            };
            return printContext.ContextId;
        }

        /// <summary>
        /// Rebuilds the list of output choices: Excel templates from the system template folder
        /// first, then the context's output handlers. It picks a default selection only if none is
        /// set. The folder is read under a SystemUserContext scoped to the using block, not the
        /// caller's context.
        /// </summary>
        public static void SetPrintContextExportData(AbstractUserContext context, PrintContextEx printContext)
        {
            var availableprocessOutputs = new List<ProcessOutputInfo>();
            ProcessOutputInfo selectedOutput = null;

            using (var systemContext = UserContextHolder.Register(new SystemUserContext()))
            {                
                    Folder folder = FolderService.Instance.GetByID(systemContext, "SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE");

                if (folder != null)
                {
                    foreach (ExcelOutputTemplate excelOutputTemplate in folder.GetEntitiesOfType<ExcelOutputTemplate>() ?? new ExcelOutputTemplate[0])
                    {
                        var processOutputInfo = new ProcessOutputInfo
                        {
                            IsTemplate = true,
                            TemplateOrHandlerId = excelOutputTemplate.TemplateID,
                            Name = excelOutputTemplate.EntityName,
                        };

                        availableprocessOutputs.Add(processOutputInfo);

                        // The last matching template wins, since each match overwrites the
                        // previous one. With templates A (default) then B (id match), B is
                        // selected; with B then A, A is selected.
                        if (processOutputInfo.TemplateOrHandlerId == printContext.TemplateId || excelOutputTemplate.IsDefault)
                        {
                            selectedOutput = processOutputInfo;
                        }
                    }
                }
            }

            // A null handler list counts as none. Handlers always come after templates in the
            // list.
            foreach (var flowReference in printContext.OutputHandlers ?? new FlowReference[0]) 
            {
                //filter processors with name of preinstalled templates
                if (printContext.AvailableProcessors.FirstOrDefault(item => item.Name == flowReference.Name) != null)
                {
                    // The name check reads AvailableProcessors as it stood before this call, since
                    // it is replaced only after the loop. A handler named "Summary" that matches
                    // an existing entry becomes "Summary Output Handler"; that list must not be
                    // null here.
                    availableprocessOutputs.Add(
                        new ProcessOutputInfo
                        {
                            IsTemplate = false,
                            TemplateOrHandlerId = flowReference.Id,
                            Name = string.Format("{0} Output Handler", flowReference.Name),
                        }
                    );
                }
                else
                {
                    availableprocessOutputs.Add(
                        new ProcessOutputInfo
                        {
                            IsTemplate = false,
                            TemplateOrHandlerId = flowReference.Id,
                            Name = flowReference.Name,
                        }
                    );
                }
            }

            // Replaces the previous choices, and resets the view selection to every view the
            // context offers.
            printContext.AvailableProcessors = availableprocessOutputs.ToArray();
            printContext.SelectedReportViewNames = printContext.AvailableReportViewNames;

            // An existing selection is kept. Otherwise the chosen template is used, then the first
            // entry; an empty list leaves it null.
            if (printContext.SelectedProcessOutputName == null)
            {
                if (selectedOutput == null)
                {
                    selectedOutput = availableprocessOutputs.FirstOrDefault();
                }

                if (selectedOutput != null)
                {
                    printContext.SelectedProcessOutputName = selectedOutput.Name;
                }
            }
        }

        /// <summary>
        /// Returns null when the id no longer resolves, for example after editing completed and the
        /// provider was unregistered. GetJobResult then reports that no output was produced.
        /// </summary>
        public static FileInfoData GenericExportEx(AbstractUserContext userContext, string printContextId, Dictionary<string, DataPair[]> runtimeData)
        {
            var printContext = GetPrintContextById(printContextId);
            return GetPrintContextFileInfoData(userContext, printContext, runtimeData);
        }
        /// <summary>
        /// Chooses among three paths. Reports over 10000 data rows always use the grid view
        /// workbook. A template selection renders the chosen views into a workbook. A handler
        /// selection writes the handler's file directly. A workbook is then optionally run through
        /// the template's flow and saved as Excel or PDF; null means no output.
        /// </summary>
        public static FileInfoData GetPrintContextFileInfoData(AbstractUserContext userContext, PrintContextEx printContext, Dictionary<string, DataPair[]> runtimeData)
        {
            FileInfoData result = null;
            if (printContext != null)
            {
                Workbook resultWorkBook = null;
                string reportName = null;
                string flowId = null;

                ReportOutputData reportOutputData = null;
                var reportContext = ReportViewContextStorage.GetById(printContext.ReportContextId);
                if (reportContext != null)
                {
                    // The selected output id is used as a template id, falling back to the default
                    // template when no template has that id.
                    var excelOutputTemplate = GetExcelOutputTemplate(userContext, printContext.SelectedProcessOutputId);
                    reportName = reportContext.ReportName;
                    flowId = excelOutputTemplate.FlowId;

                    // For example, 10001 rows take the grid path regardless of the selected output
                    // or views, while 10000 rows take the normal path.
                    if (reportContext.DataViewRowCount > 10000)
                    {
                        resultWorkBook = ReportViewService.GetGridViewExcel(reportContext, excelOutputTemplate);
                    }
                    else
                    {
                        if (printContext.ProcessOutputInfo.IsTemplate)
                        {
                            var reportViews = printContext.SelectedReportViews;
                            // With no views selected, only the first of the context's views is
                            // exported.
                            if (reportViews.IsEmpty() && printContext.Views.IsNotEmpty())
                            {
                                reportViews = new[] { printContext.Views[0] };
                            }
                            resultWorkBook = ReportViewService.ProcessReportContextForExport(userContext, reportContext, excelOutputTemplate, reportViews, printContext.ViewToExport, out reportOutputData);
                        }
                        else
                        {
                            // On the handler path, resultWorkBook stays null, so the flow and save
                            // block below is skipped and the handler's file is returned as
                            // written.
                            var fileData = ReportViewService.ProcessReportContextForOutput(reportContext, printContext.SelectedProcessOutputId);
                            if (fileData != null)
                            {
                                result = ExportDocument(fileData);
                            }
                        }
                    }
                }

                if (resultWorkBook != null)
                {
                    // The flow works on file bytes, so the workbook is saved as xlsx, passed
                    // through the flow with the render data (null on the grid path) and loaded
                    // back before the final save.
                    if (flowId != null)
                    {
                        FileData fileData = null;
                        using (var dataStream = new MemoryStream())
                        {
                            resultWorkBook.Save(dataStream, SaveFormat.Xlsx);
                            fileData = new FileData(reportName, dataStream.ToArray());
                        }

                        fileData = ReportViewService.ProcessExportExcelFlow(flowId, fileData, reportOutputData);
                        resultWorkBook = ExcelUtility.GetFile(fileData, CsvFileType.Excel_xlsx, CSVSeparator.Comma, false);
                    }
                    // OutputType alone decides whether the workbook is saved as xlsx or pdf.
                    result = ExportDocument(resultWorkBook, reportName, printContext.OutputType);
                }
            }
            return result;
        }

        /// <summary>
        /// Same mapping as GetJobResult(string, bool), applied directly to a file without the job
        /// table, and returning null when there is no file.
        /// </summary>
        public static PrintExportJobResult GetPrintExportJobResult(FileInfoData fileInfoData, bool forDownload)
        {
            if (fileInfoData == null)
            {
                return null;
            }
            string folderId = fileInfoData.DirectoryName.Split(Path.DirectorySeparatorChar).LastOrDefault();

            return new PrintExportJobResult
            {
                FolderId = folderId,
                FileData = forDownload ? FileData.ReadFileData(fileInfoData.FullName) : null,
                FileName = fileInfoData.FileName,
                FileExtension = fileInfoData.FileExtension,
                FileSize = fileInfoData.Length

            };
        }

        /// <summary>
        /// Finds a template by id, else the folder's default. It returns a copy made by
        /// ObjectGraphSerializer.Clone rather than the folder's instance, or null when the folder
        /// or a template is missing. The lookup runs under a system context.
        /// </summary>
        public static ExcelOutputTemplate GetExcelOutputTemplate(AbstractUserContext userContext, string templateId)
        {
            ExcelOutputTemplate clonedItem = null;
            using (var systemContext = UserContextHolder.Register(new SystemUserContext()))
            {
                Folder folder = FolderService.Instance.GetByID(systemContext, "SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE");
                if (folder != null)
                {
                    ExcelOutputTemplate template = null;
                    var items = folder.GetEntitiesOfType<ExcelOutputTemplate>();
                    // A null id skips the id lookup, and an unknown id falls back to the default
                    // template, so callers cannot tell the two apart.
                    if (templateId != null)
                    {
                        template = items.FirstOrDefault(item => item.TemplateID == templateId);
                    }
                    if (template == null)
                    {
                        template = items.FirstOrDefault(item => item.IsDefault);
                    }
                    if (template != null)
                    {
                        clonedItem = ObjectGraphSerializer.Clone(template);
                    }
                }
            }
            return clonedItem;
        }

        /// <summary>
        /// The file name is the report name plus ".xlsx", for example "Sales.xlsx"; the result is
        /// kept in memory and never written to the export folder.
        /// </summary>
        public static FileData ExportReportAsExcel(AbstractUserContext userContext, ReportViewContext reportContext, ReportView[] views)
        {
            SaveFormat saveFormat = SaveFormat.Xlsx;
            return ExportReport(userContext, reportContext, views, saveFormat, string.Format("{0}.{1}", reportContext.ReportName, "xlsx"));
        }

        /// <summary>
        /// Same as the Excel variant, but saved as PDF and named with ".pdf".
        /// </summary>
        public static FileData ExportReportAsPDF(AbstractUserContext userContext, ReportViewContext reportContext, ReportView[] views)
        {
            SaveFormat saveFormat = SaveFormat.Pdf;
            return ExportReport(userContext, reportContext, views, saveFormat, string.Format("{0}.{1}", reportContext.ReportName, "pdf"));
        }

        /// <summary>
        /// Renders the views with the report definition's default template and saves the workbook
        /// to a byte array. It returns null when no workbook is produced.
        /// </summary>
        private static FileData ExportReport(AbstractUserContext userContext, ReportViewContext reportContext, ReportView[] views, SaveFormat saveFormat, string fileName)
        {
            FileData result = null;
            ExcelOutputTemplate excelOutputTemplate = GetExcelOutputTemplate(userContext, reportContext?.ReportDefinition?.DefaultExcelTemplateId);

            ReportOutputData reportOutputData = null;
            Workbook resultWorkBook = ReportViewService.ProcessReportContextForExport(userContext, reportContext, excelOutputTemplate, views, null, out reportOutputData);
            if (resultWorkBook != null)
            {
                using (var dataStream = new MemoryStream())
                {
                    resultWorkBook.Save(dataStream, saveFormat);
                    result = new FileData(fileName, dataStream.ToArray());
                }
            }
            return result;
        }

        /// <summary>
        /// Saves into a fresh export folder, since a null id makes GetExportFolderId generate and
        /// create one. The title keeps the original name; only the file name has invalid characters
        /// replaced with '_', so "Sales/Q1" becomes "Sales_Q1.xlsx".
        /// </summary>
        private static FileInfoData ExportDocument(Workbook document, string name, ProcessOutputType outputType)
        {
            string exportFolderPath;
            GetExportFolderId(out exportFolderPath, null, true);
            var extension = string.Empty;
            var path = default(string);
            const string excelExtension = "xlsx";
            const string pdfExtension = "pdf";

            document.BuiltInDocumentProperties.Title = name;

            var saveFormat = SaveFormat.Xlsx;
            var invalidChars = Path.GetInvalidFileNameChars();
            name = new string(name.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
            switch (outputType)
            {
                case ProcessOutputType.Excel:
                    extension = excelExtension;
                    var fileName = string.Format("{0}.{1}", name, extension);
                    path = Path.Combine(exportFolderPath, fileName);
                    break;
                case ProcessOutputType.Pdf:
                    saveFormat = SaveFormat.Pdf;
                    extension = pdfExtension;
                    var filenamePdf = string.Format("{0}.{1}", name, extension);
                    path = Path.Combine(exportFolderPath, filenamePdf);
                    break;
            }
            return ExcelUtility.SaveExcelFile(document, path, saveFormat);
        }

        /// <summary>
        /// Writes the handler's bytes into a fresh export folder under the handler's own file name,
        /// without the character replacement used for workbooks.
        /// </summary>
        private static FileInfoData ExportDocument(FileData fileData)
        {
            string exportFolderPath;
            GetExportFolderId(out exportFolderPath, null, true);
            var path = Path.Combine(exportFolderPath, fileData.FileName);
            File.WriteAllBytes(path, fileData.Contents);
            return new FileInfoData(path);
        }

        /// <summary>
        /// Gets export folder id and location for export files.
        /// The folder is the Report folder below the base directory, with the id as subfolder.
        /// </summary>
        /// <param name="folderPath">Export folder path</param>
        /// <param name="folderId">If null or empty a new folder id will be generated</param>
        /// <param name="createFolder">Create folder if it doesn't exist</param>
        /// <returns>The export folder id</returns>
        internal static string GetExportFolderId(out string folderPath, string folderId = null, bool createFolder = true)
        {
            var rootFolderPath = string.Empty;
            try
            {
                // A failure reading the base directory is rethrown as InvalidOperationException,
                // with the original kept as inner exception.
                rootFolderPath = BaseDirectoryConstant.BaseDirectory;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Could not read web host path.", e);
            }
            if (string.IsNullOrWhiteSpace(folderId))
            {
                folderId = Guid.NewGuid().ToString();
            }
            // With base "/srv/app" and id "abc", the folder is "/srv/app/Report/abc". An id of
            // "../x" resolves to "/srv/app/x", and "." resolves to the Report folder itself; both
            // fail the check below and throw.
            var reportFolderPath = Path.Combine(rootFolderPath, "Report");
            folderPath = Path.Combine(reportFolderPath, folderId);
            if (!IsInsideFolder(reportFolderPath, folderPath))
            {
                throw new InvalidOperationException("Export folder not found.");
            }
            if (createFolder)
            {
                // CreateDirectory does nothing when the folder already exists, so reusing an id is
                // harmless.
                Directory.CreateDirectory(folderPath);
            }
            return folderId;
        }

        /// <summary>
        /// The base is normalized to end in exactly one separator, so a sibling such as
        /// "/a/Report2/x" does not match "/a/Report/", and the base folder itself is not counted as
        /// inside. The comparison is ordinal and therefore case-sensitive.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string path)
        {
            var fullBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }
        #endregion

        #region print notification
        /// <summary>
        /// Only the context's RegistrationId is used, as the source of the page name.
        /// </summary>
        public void SendPrintNotification(AbstractUserContext context, string url, PrintContext printContext)
        {
            SendPrintCompletedNotification(context, url, printContext.RegistrationId);
        }

        /// <summary>
        /// Sends a pop-up to the current account only, and does nothing without one. The page name
        /// comes from the stored configuration entity. For example, a name "Invoice" gives "Open
        /// Exported Page: Invoice", while no name drops the colon. The URL travels in the action
        /// entity.
        /// </summary>
        public void SendPrintCompletedNotification(AbstractUserContext context, string url, string registrationId)
        {

            var currentAccount = AccountService.Instance.GetCurrentAccount(context);
            var userId = currentAccount != null ? currentAccount.AccountID : string.Empty;

            if (!string.IsNullOrEmpty(userId))
            {
                var name = string.Empty;
                if (!string.IsNullOrEmpty(registrationId))
                {
                    var registration = ConfigurationStorageService.GetInternal(context, registrationId, false);
                    if (registration != null)
                    {
                        name = registration.EntityName;
                    }
                }

                var message = new NotificationMessage();
                message.Subject = "Your page is ready for viewing";
                var sb = new StringBuilder();
                sb.Append("<html><body><p>");
                sb.AppendFormat("<span>Open Exported Page{0} {1}</span></body></html>", (!string.IsNullOrEmpty(name)) ? ":" : string.Empty, name);
                message.Text = sb.ToString();
                message.NotificationMessageType = NotificationMessageType.Information;
                message.ActionEntities = new[] { new EntityReportAction(typeof(PrintPageNotificationEntity), url) };
                NotificationService.Instance.SendNotificationToAccount(context, userId, UserIdentifierType.AccountID, NotificationCommunicationType.PopUp,message);
            }
        }


        /// <summary>
        /// Same delivery as the page notification, but with fixed text and no registration lookup.
        /// </summary>
        public void SendExportCompletedNotification(AbstractUserContext context, string url)
        {

            var currentAccount = AccountService.Instance.GetCurrentAccount(context);
            var userId = currentAccount != null ? currentAccount.AccountID : string.Empty;

            if (!string.IsNullOrEmpty(userId))
            {
                var message = new NotificationMessage();
                message.Subject = "Your document was exported";
                var sb = new StringBuilder();
                sb.Append("<html><body><p>");
                sb.Append("<span>Open Exported Document</span></body></html>");
                message.Text = sb.ToString();
                message.NotificationMessageType = NotificationMessageType.Information;
                message.ActionEntities = new[] { new EntityReportAction(typeof(PrintPageNotificationEntity), url) };
                NotificationService.Instance.SendNotificationToAccount(context, userId, UserIdentifierType.AccountID, NotificationCommunicationType.PopUp, message);
            }
        }


        /// <summary>
        /// Registers the fetcher for PrintPageNotificationEntity, the type used in the action
        /// entities of both notifications above.
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(PrintPageNotificationEntity), new PrintPageNotificationEntityFetcher());
        }

        #endregion
    }
}
