/*
 * Serves the HTML page runtime with several groups of actions: tagged entities and report rows
 * packed into delimited strings, stored images, the print and export flow, emailing an exported
 * file, image sizing, and address and phone boxes. Every action works through a service client
 * from ServiceHolder and passes the current user context from ContextHolder. In the export flow,
 * GetPrintReportWindow registers a runtime print context and shows its settings in a property
 * grid. PrintButtonPreview and GetSendEmailWindow then take a print context id, run an export job
 * and wait for it to finish. GetSendEmailWindow returns the exported folder id and file name, and
 * SendExportedFileInEmail later sends that file.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.Utilities.Net;
using Welnotec.Components.Page.ReportViewer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {

        #region Other methods used in pages
        /// <summary>
        /// Groups the tagged entities by ShortTypeName and packs them into one string. Each record
        /// is "ShortTypeName,EntityName,Id,TypeName", records of the same type are joined by "#",
        /// and groups are joined by "$". For example, entities of types A, B, A give
        /// "A,n1,1,T#A,n3,3,T$B,n2,2,T". With no entities the loops do nothing and the result is
        /// "".
        /// </summary>
        public string GetTaggedEntities(string strTagName)
        {
            EntityHeaderData[] entities;
            FolderServiceClient fsclient = ServiceHolder.FolderService;
            string tableHTML = string.Empty;
            entities = fsclient.GetTaggedEntities(ContextHolder.GetCurrentUserContext(), strTagName);
            string type = string.Empty;
            string groupType = string.Empty;
            // Both arrays have one slot per entity; secondtypearray ends up holding the same
            // records reordered so that each type's records sit together.
            string[] entityRecords = new string[entities.Length];
            string[] secondtypearray = new string[entities.Length];
            int intcount = 0;
            int intIndex = 0;
            foreach (EntityHeaderData entity in entities)
            {
                entityRecords[intcount] = entity.ShortTypeName + "," + entity.EntityName + "," + entity.Id + "," + entity.TypeName;
                intcount++;
            }
            intcount = 0;
            // Each pass of this loop moves every remaining record of one type, in first-seen
            // order, into secondtypearray. The loop ends once the last slot has been filled.
            while (intIndex != 1 && entities.Length > 0)
            {
                for (int i = 0; i < entityRecords.Length; i++)
                {
                    // Records that have already been moved are blanked to "", so later passes skip
                    // them.
                    if (entityRecords[i] != "")
                    {
                        if (groupType.Equals(string.Empty))
                        {
                            groupType = entityRecords[i].Split(',')[0];
                        }
                        if (groupType.Equals(entityRecords[i].Split(',')[0]))
                        {
                            secondtypearray[intcount] = entityRecords[i].Split(',')[0] + "," + entityRecords[i].Split(',')[1] + "," + entityRecords[i].Split(',')[2] + "," + entityRecords[i].Split(',')[3];
                            // Filling index Length-1 means every record has now been placed, so
                            // this ends the outer loop.
                            if (intcount == entityRecords.Length - 1)
                            {
                                intIndex = 1;
                            }
                            entityRecords[i] = "";
                            intcount++;
                        }
                    }
                }
                // Clearing groupType makes the next pass take the type of the first entry not yet
                // consumed.
                groupType = string.Empty;
            }
            // The records are already grouped, so a change of type between neighbours marks the
            // start of a new group.
            foreach (string arrayname in secondtypearray)
            {
                if (type.Equals(string.Empty))
                {
                    type = arrayname.Split(',')[0];
                }
                if (type.Equals(arrayname.Split(',')[0]))
                {
                    // Only the very first record goes in without a leading separator.
                    if (tableHTML == string.Empty)
                    {
                        tableHTML = tableHTML + arrayname.Split(',')[0] + "," + arrayname.Split(',')[1] + "," + arrayname.Split(',')[2] + "," + arrayname.Split(',')[3];
                    }
                    else
                    {
                        tableHTML = tableHTML + "#" + arrayname.Split(',')[0] + "," + arrayname.Split(',')[1] + "," + arrayname.Split(',')[2] + "," + arrayname.Split(',')[3];
                    }
                }
                else
                {
                    // A new type starts a new group, separated by "$".
                    type = arrayname.Split(',')[0];
                    tableHTML = tableHTML + "$" + arrayname.Split(',')[0] + "," + arrayname.Split(',')[1] + "," + arrayname.Split(',')[2] + "," + arrayname.Split(',')[3];
                }
            }
            return tableHTML;
        }

        /// <summary>
        /// strName must contain a comma; its first and second parts are passed in that order to
        /// LoadReportRawData. Each row adds its third data column's output value, plus the ID and
        /// type name of its first entity action, as "value,id,type", and rows are joined by "#".
        /// </summary>
        public string GetResourceViewerData(string strName)
        {
            string html = string.Empty;
            ReportRow[] rows = null;
            ReportViewServiceClient rpref = ServiceHolder.ReportViewService;
            if (!string.IsNullOrEmpty(strName.Split(',')[1]))
            {
                if (!string.IsNullOrEmpty(strName.Split(',')[0]))
                {
                    ReportViewResult data = rpref.LoadReportRawData(ContextHolder.GetCurrentUserContext(), strName.Split(',')[0], strName.Split(',')[1]);
                    if (data != null)
                    {
                        rows = data.Rows;
                    }
                }
            }
            // rows stays null when either part is empty or the service returns no data, and then
            // the result is "".
            foreach (ReportRow reportRow in rows ?? new ReportRow[0])
            {
                if (html.Equals(string.Empty))
                {
                    html = html + Convert.ToString(reportRow.Data[2].OutputValue) + "," + reportRow.EntityActions[0].EntityID + "," + reportRow.EntityActions[0].EntityTypeName;
                }
                else
                {
                    html = html + "#" + Convert.ToString(reportRow.Data[2].OutputValue) + "," + reportRow.EntityActions[0].EntityID + "," + reportRow.EntityActions[0].EntityTypeName;
                }
            }
            return html;
        }
        /// <summary>
        /// Sends the stored bytes labelled as image/jpeg whatever their real format; when the
        /// service returns no image, the action returns null.
        /// </summary>
        public FileContentResult ImageFolderGetImg(string ImageId)
        {
            ImageServiceClient imgclient = ServiceHolder.ImageService;
            byte[] actualImage = imgclient.GetStoredImageById(ContextHolder.GetCurrentUserContext(), ImageId);
            if (actualImage != null)
                //FileContentResult es un derivado de la clase base "FileResult"
                return new FileContentResult(actualImage, "image/jpeg");
            else
                return null;
        }
        #endregion

        #region Reportviewer

        /// <summary>
        /// Reuses the report context model cached in ControlDataCache under reportContextId; if
        /// none is cached, it refreshes the report data from the service. It then registers a
        /// runtime print context from that model and renders an editable property grid over it.
        /// </summary>
        public ActionResult GetPrintReportWindow(string reportId, string outputMode, string instanceId, string folderId, string reportContextId, string defaultExcelTemplateId, string[] selectedReportViews, bool isDrill = false, bool isMatrixPart = false)
        {
            ControlDataModel existing = ControlDataCache.GetControlData(reportContextId);
            ReportContextInfo report = null;

            if (existing != null)
            {
                report = (ReportContextInfo)existing.Model;
            }
            else
            {
                report = new ReportContextInfo(ServiceHolder.ReportViewService.RefreshReportData(ContextHolder.GetCurrentUserContext(),
                    reportContextId, new ReportViewConfiguration(), 0, ReportTextOutputType.None));
            }

            if (report != null)
            {
                PrintContextEx printContextEx = new PrintContextEx();
                printContextEx.ReportContextId = reportContextId;
                printContextEx.FolderId = folderId;
                printContextEx.TemplateId = defaultExcelTemplateId;
                printContextEx.OutputHandlers = report.ReportViewContext.OutputFlowReferences;
                // Only the report views named in selectedReportViews are handed to the print
                // context.
                printContextEx.Views = ReportViewerPart.GetPrintViews(reportContextId, selectedReportViews);
                // The service returns the id of the runtime print context it built, and that id is
                // stored back into the same object.
                printContextEx.ContextId = ServiceHolder.PrintExportService.BuildRuntimePrintContext(ContextHolder.GetCurrentUserContext(), printContextEx);

                // Registering an editor gives a separate editing context id. The property grid
                // reads and edits through this id, not through the print context id.
                string editingContextId = ServiceHolder.ContextProviderService.RegisterEditor(ContextHolder.GetCurrentUserContext(),
                    printContextEx.ContextId);
                // The context provider contains the configuration, and it is being editing in the property grid
                ContextProviderNode contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(),
                    editingContextId);

                // Pass a dynamic object representing the configuration
                ContextProviderNodeModel contextProviderNodeModel = new ContextProviderNodeModel
                {
                    EditingContextID = editingContextId,
                    ContextProviderNode = contextProviderNode
                };
                // Tells the shared property grid view that its model is a dynamic context provider
                // node.
                ViewBag.IsDynamicObject = true;

                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", contextProviderNodeModel);
            }

            return new EmptyResult();
        }

        /// <summary>
        /// Fills the ad hoc chart dialog with the report's subtotal definitions. The view context
        /// is looked up under "DynamicContextID_{reportId}_{folderId}_Default" and is built by the
        /// service when nothing is registered under that key.
        /// </summary>
        public ActionResult AddAdHocChartWindow(string reportId, string folderId, string componentId, string instanceId, string countByField, string groupBy)
        {

            ViewData["ReportId"] = reportId;
            ViewData["ComponentId"] = componentId;
            ViewData["InstanceId"] = instanceId;
            ViewBag.CountByField = countByField;
            ViewBag.GroupBy = groupBy;

            ReportViewContext context = new ReportViewContext();
            dynamic regObj = DynamicObjectContextProvider.GetRegisteredObject("DynamicContextID_" + reportId + "_" + folderId + "_Default");
            if (regObj != null)
            {
                context = (ReportViewContext)regObj;
            }
            else
            {
                context = ServiceHolder.ReportViewService.BuildReportViewInfo(ContextHolder.GetCurrentUserContext(), reportId, null, context.ContextId, null, new ReportViewConfiguration(), 0, ReportTextOutputType.None);
            }


            // The first grouping field becomes the field for a new Count subtotal; when there are
            // no groups the field name is "".
            string countField = context.Configuration.Groups.Count() > 0 ? context.Configuration.Groups[0] : "";
            SubCalcFieldDefinition sub = new SubCalcFieldDefinition
            {
                FieldName = countField,
                TypeOfCalc = CalculationType.Count
            };
            List<SubCalcFieldDefinition> subs = new List<SubCalcFieldDefinition>();
            // Copies the existing subtotals but skips header labels and any entry on the count
            // field, and then puts the Count definition first. With groups ["Region"] and
            // subtotals [label, Sales, Region], the list becomes [Region count, Sales].
            foreach (SubCalcFieldDefinition original in context.SubTotals)
            {
                if (original.FieldName == null)
                {
                    // Header labels will have null fieldname, these shouldn't be moved around
                    continue;
                }
                if (!original.FieldName.Equals(sub.FieldName))
                    subs.Add(original);
            }
            subs.Insert(0, sub);

            // Every known chart type except Group is offered.
            AddChartDialogContent content = new AddChartDialogContent(subs.ToArray(), ChartHost.KnownCharts.Where(
                kvp => kvp.Key != ChartType.Group));
            return View("~/Areas/HtmlPage/Views/Page/_AddAdHocChart.cshtml", content);
        }

        /// <summary>
        /// model.Data is JSON mapping keys to DataPair arrays and is sent to the export job as
        /// runtime data; when it is empty, an empty dictionary is sent. The result is a JSON string
        /// holding the query parameters for the exported file, with mode "print".
        /// </summary>
        public ActionResult PrintButtonPreview(PrintExportModel model)
        {
            Dictionary<string, DataPair[]> runtimeData = new Dictionary<string, DataPair[]>();
            if (!string.IsNullOrEmpty(model.Data))
            {
                var javaScriptSerializer = new JavaScriptSerializer();
                runtimeData = javaScriptSerializer.Deserialize<Dictionary<string, DataPair[]>>(model.Data);
            }

            PrintExportJobResult result = GetExportedReportPreview(model.PrintContextId, runtimeData, model.ForDownload);
            string qry = GetReportPrintQueryParameters(result, "print");
            return Json(qry);
        }

        /// <summary>
        /// Starts an export job for the print context and checks it every 500 ms, holding the
        /// request until the service reports the job complete. forDownload is passed on to
        /// GetJobResultEx.
        /// </summary>
        private PrintExportJobResult GetExportedReportPreview(string printContextId, Dictionary<string, DataPair[]> runtimeData, bool forDownload)
        {
            PrintExportServiceClient printExportClient = ServiceHolder.PrintExportService;

            PrintExportJobResult jobresult = null;
            string jobId = printExportClient.StartExportJobEx(ContextHolder.GetCurrentUserContext(), printContextId, runtimeData);
            do
            {
                Thread.Sleep(500);
                if (printExportClient.IsJobCompleted(ContextHolder.GetCurrentUserContext(), jobId))
                {
                    jobresult = printExportClient.GetJobResultEx(ContextHolder.GetCurrentUserContext(), jobId, forDownload);
                    break;// finish here there is no needed to waite
                }
            } while (jobresult == null);// wait until job will be completed

            return jobresult;
        }


        /// <summary>
        /// FolderId "f1" with FileExtension ".pdf" and mode "print" gives
        /// "?reportfolderId=f1&amp;type=pdf&amp;mode=print"; every dot is removed from the
        /// extension.
        /// </summary>
        private string GetReportPrintQueryParameters(PrintExportJobResult jobResult, string mode)
        {
            string fileExtentionWithourDot = jobResult.FileExtension.Replace(".", string.Empty);

            return string.Format("?reportfolderId={0}&type={1}&mode={2}",
                jobResult.FolderId, fileExtentionWithourDot, mode);
        }

        /// <summary>
        /// Turns the values chosen in the UI into PrintExportSettings.
        /// </summary>
        private PrintExportSettings GetPrintSetitngs(string folderId, string pageOrReportContextId,
             bool isPage, string exportedType, string selectedView, string templateId, string pageSize, string pageOrientation)
        {
            string view;
            // Known view names are bracketed, and the two summaries are shortened: "Matrix"
            // becomes "[Matrix]" and "Text Summary" becomes "[Text]". null becomes "[Default]",
            // and any other value passes through unchanged.
            switch (selectedView)
            {
                case "Data Grid":
                case "Matrix":
                case "Cells":
                case "Calendar":
                    view = string.Format("[{0}]", selectedView);
                    break;
                case "Text Summary":
                    view = string.Format("[{0}]", "Text");
                    break;
                case "Blurb Summary":
                    view = string.Format("[{0}]", "Blurb");
                    break;
                default:
                    view = selectedView == null ? "[Default]" : selectedView;
                    break;
            }

            PrintContextType type;
            // Only "xls" and "pdf" are recognised; any other value, including null, selects Word.
            switch (exportedType)
            {
                case "xls":
                    type = PrintContextType.Excel;
                    break;
                case "pdf":
                    type = PrintContextType.PDF;
                    break;
                default:
                    type = PrintContextType.Word;
                    break;
            }

            // A blank template id is sent as null.
            if (string.IsNullOrWhiteSpace(templateId))
                templateId = null;
            // A blank size or orientation, or "[Default]", becomes null. Any other text must be an
            // exact enum member name, because Enum.Parse throws on unknown names.
            PDFPageSize? pdfSize = !string.IsNullOrWhiteSpace(pageSize) && pageSize != "[Default]" ? (PDFPageSize?)Enum.Parse(typeof(PDFPageSize), pageSize) : null;
            PDFPageOrientation? pdfOrientation = !string.IsNullOrWhiteSpace(pageOrientation) && pageOrientation != "[Default]" ? (PDFPageOrientation?)Enum.Parse(typeof(PDFPageOrientation), pageOrientation) : null;
            PrintExportSettings settings = new PrintExportSettings(folderId, isPage, pageOrReportContextId, type, view, templateId, pdfSize, pdfOrientation);
            return settings;
        }

        /// <summary>
        /// Maps the output mode text to an export element. Raw gives an AraReport export, Calendar
        /// and ReportView give exports of the matching type, and any other parsed mode returns
        /// null.
        /// </summary>
        private ExportElement Export(string currentFolderId, string reportId, string outputmode, string selectedMode)
        {
            ExportElement export = null;
            if (!string.IsNullOrEmpty(selectedMode))
            {
                if (!selectedMode.Contains("["))
                    selectedMode = string.Format("[0]", selectedMode);
            }
            OutputMode mode = OutputMode.Raw;

            Enum.TryParse(outputmode, out mode);

            if (mode == OutputMode.Raw)
            {
                export = new ExportReportView
                {
                    FolderId = currentFolderId,
                    ReportId = reportId,
                    OutputType = ExportReportViewType.AraReport
                };
            }
            else if (mode == OutputMode.Calendar || mode == OutputMode.ReportView)
            {
                ExportReportView result = new ExportReportView
                {
                    FolderId = currentFolderId,
                    ReportId = reportId
                };
                if (mode == OutputMode.Calendar)
                    result.OutputType = ExportReportViewType.Calendar;
                else if (mode == OutputMode.ReportView)
                    result.OutputType = ExportReportViewType.Report;

                export = result;
            }
            return export;
        }



        /// <summary>
        /// Runs the same export as the preview, but never for download. It then fills the email
        /// dialog with the exported folder id, file name and size, which SendExportedFileInEmail
        /// later uses to find the file.
        /// </summary>
        public ActionResult GetSendEmailWindow(PrintExportModel model)
        {
            Dictionary<string, DataPair[]> runtimeData = new Dictionary<string, DataPair[]>();
            if (!string.IsNullOrEmpty(model.Data))
            {
                var javaScriptSerializer = new JavaScriptSerializer();
                runtimeData = javaScriptSerializer.Deserialize<Dictionary<string, DataPair[]>>(model.Data);
            }

            PrintExportJobResult result = GetExportedReportPreview(model.PrintContextId, runtimeData, false);
            SendEmailModel sendEmailModel = new SendEmailModel();
            sendEmailModel.InstanceId = model.InstanceId;
            sendEmailModel.ExportedFolderId = result.FolderId;
            sendEmailModel.FileName = result.FileName;
            sendEmailModel.AttachedFileName = result.FileName;
            sendEmailModel.AttchedFileSize = result.FileSize;


            return View("~/Areas/HtmlPage/Views/Page/_SendEmailWindow.cshtml", sendEmailModel);
        }

        /// <summary>
        /// The message arrives URL-encoded. It is decoded once and used as both the text body and
        /// the HTML body; a blank message leaves both null. After a successful send the action
        /// returns null.
        /// </summary>
        public ActionResult SendExportedFileInEmail(SendEmailModel model)
        {
            if (ModelState.IsValid)
            {
                string eEmailBody = null;
                if (!string.IsNullOrWhiteSpace(model.Message))
                {
                    eEmailBody = HttpUtility.UrlDecode(model.Message);
                }
                SimpleEmail email = new SimpleEmail();
                email.To = model.To;
                email.Subject = model.Subject;
                email.TextBody = eEmailBody;
                email.HtmlBody = eEmailBody;
                PrintExportServiceClient printExportClient = ServiceHolder.PrintExportService;
                printExportClient.SendPrintContextOutputFileInEmail(ContextHolder.GetCurrentUserContext(),
                    model.ExportedFolderId, model.FileName, email);
            }
            else
            {
                // Invalid input, such as a failed model validation, returns the AJAX validation
                // result and sends no email.
                return ControllerExtentions.GetAjaxModelValidationResult(this, null);
            }

            return null;
        }

        public ActionResult ImageViewerSilverPartChangeImage(string folderId, string fileName)
        {
            return Json("success");
        }

        /// <summary>
        /// image is base64 and the parent sizes are decimal strings. The result is [height, width,
        /// top offset, left offset], which centres the image in its parent. If the helper returns
        /// 200 by 400 inside a parent 300 high and 400 wide, the result is ["200","400","50","0"].
        /// Integer division drops odd half pixels, and Convert.ToInt32 rounds to even, so "250.5"
        /// becomes 250.
        /// </summary>
        public JsonResult GetImageSize(string image, string parentheight, string parentWidth)
        {
            List<string> sizeValues = new List<string>();
            byte[] imageBytes = Convert.FromBase64String(image);
            Size imgsize = HtmlHelperExtensions.GetImageSize(imageBytes, Convert.ToInt32(Convert.ToDecimal(parentWidth)), Convert.ToInt32(Convert.ToDecimal(parentheight)));
            sizeValues.Add(imgsize.Height.ToString());
            sizeValues.Add(imgsize.Width.ToString());
            sizeValues.Add(((Convert.ToInt32(Convert.ToDecimal(parentheight)) - imgsize.Height) / 2).ToString());
            sizeValues.Add(((Convert.ToInt32(Convert.ToDecimal(parentWidth)) - imgsize.Width) / 2).ToString());
            return Json(sizeValues.ToArray(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Stores the uploaded file as a document in the folder with DocumentID "{folderId}.image"
        /// and returns its bytes as a data URI labelled image/jpeg. The file name must contain a
        /// dot; the type is the text after the first dot, so "my.photo.png" gives "photo".
        /// </summary>
        public string GetImageViewerSilverPartImageSRC(string folderId, string fileId)
        {
            FileData fileData = FileDataHelper.DownloadContentInChunk(fileId);

            Document document = new Document
            {
                EntityFolderID = folderId,
                DocumentName = fileData.FileName,
                DocumentType = fileData.FileName.Split('.')[1],
                DocumentID = string.Format("{0}.image", folderId)
            };
            DocumentServiceClient documentService = ServiceHolder.DocumentService;
            documentService.AddDocumentInFolder(ContextHolder.GetCurrentUserContext(), document, fileData);

            byte[] ByteArrayIn = fileData.Contents;
            string base64String = Convert.ToBase64String(ByteArrayIn);
            string imageData = string.Format("data:image/jpeg;base64,{0}", base64String);
            return imageData;
        }

        #endregion
        #region AddressBox & PhoneBox
        /// <summary>
        /// Adds the address only when it is non-null and referenceId is not blank; otherwise the
        /// call does nothing.
        /// </summary>
        public void AddAddress(Address address, string referenceId)
        {
            if (address != null && !string.IsNullOrWhiteSpace(referenceId))
            {
                ServiceHolder.AddressService.AddAddress(ContextHolder.GetCurrentUserContext(), address, referenceId);
            }
        }

        /// <summary>
        /// When either id is blank, the service is not called and an empty Address is returned as
        /// JSON.
        /// </summary>
        public JsonResult AddAddressFromEditorContext(string editingContextId, string referenceId)
        {
            Address newaddress = new Address();
            if (!string.IsNullOrWhiteSpace(editingContextId) && !string.IsNullOrWhiteSpace(referenceId))
            {
                newaddress = ServiceHolder.AddressService.AddAddressFromEditorContext(ContextHolder.GetCurrentUserContext(), editingContextId, referenceId);
            }

            return Json(newaddress, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// isReadonlyMode goes through Convert.ToBoolean, so it must be "true" or "false" in any
        /// case; other text throws. A blank argument returns JSON null.
        /// </summary>
        public JsonResult GetAddressList(string referenceId, string isReadonlyMode)
        {
            Address[] addresses = null;
            if (!string.IsNullOrWhiteSpace(referenceId) && !string.IsNullOrWhiteSpace(isReadonlyMode))
            {
                addresses = ServiceHolder.AddressService.GetPermittedAddressesForOwner(ContextHolder.GetCurrentUserContext(), referenceId, Convert.ToBoolean(isReadonlyMode));
            }
            return Json(addresses, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Adds the phone only when it is non-null and referenceId is not blank; otherwise the call
        /// does nothing.
        /// </summary>
        public void AddPhone(Phone phone, string referenceId)
        {
            if (phone != null && !string.IsNullOrWhiteSpace(referenceId))
            {
                ServiceHolder.PhoneService.AddPhone(ContextHolder.GetCurrentUserContext(), phone, referenceId);
            }
        }

        /// <summary>
        /// When either id is blank, an empty Phone is returned.
        /// </summary>
        public JsonResult AddPhoneFromEditorContext(string editingContextId, string referenceId, string typeOfPhone)
        {
            Phone newphone = new Phone();
            if (!string.IsNullOrWhiteSpace(editingContextId) && !string.IsNullOrWhiteSpace(referenceId))
            {
                PhoneType type;
                // If typeOfPhone is not a PhoneType name, type keeps its default value. The
                // service gets isValidType as false, so it can tell that the type is not valid.
                bool isValidType = Enum.TryParse(typeOfPhone, out type);

                newphone = ServiceHolder.PhoneService.AddPhoneFromEditorContext(ContextHolder.GetCurrentUserContext(), editingContextId, referenceId, type, isValidType);
            }

            return Json(newphone, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
