/*
 * Provides the matrix (cross-tab) editing operations of the report service, each working on a
 * report definition found by its report context id. Most methods first look the report up and
 * check that it has a matrix definition, returning null, false or nothing when either is missing.
 * Mutating calls change the matrix definition and, once the change has taken effect, clear the
 * report's cached output and then send a ReportMatrixDefinitionChanged event to that report
 * context. Edit calls wrap a matrix element, config object or table template part in a
 * ReflectionContextProvider, register it, and return the context id. Several of those
 * registrations unregister themselves when AfterEditComplete fires.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.Dimensions;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.AOP.Impl;
using System.Data;
using System.Xml.Serialization;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportService : AuthenticatedService, IReportService
    {
        /// <summary>
        /// Reads the data rows behind a single matrix intersection and turns them into the same
        /// result shape used for ordinary report views. limitRows is handed unchanged to
        /// ReportMatrixHelper.GetIntersectionData.
        /// </summary>
        [UserCheck]
        public ViewReportResultData GetAggregationIntersectionData(AbstractUserContext userContext, string reportContextId,  IntersectionData intersection, int? limitRows)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            // An unknown report context id gives null instead of an exception, so callers must
            // handle a null result.
            if (reportDefinition == null)
                return null;
            
            // The rows come from the matrix helper, and BuildReportResultData then packages them
            // together with the context id and definition.
            DataRow[] rows = ReportMatrixHelper.GetIntersectionData(reportDefinition,intersection, limitRows);
            return ReportHelper.BuildReportResultData(reportContextId, reportDefinition, rows);
        }

        #region MatrixChangeHandling
        /// <summary>
        /// Switches the grand total on or off for the whole row axis or the whole column axis. For
        /// example, forRow=false with enable=true sets GrandTotalColumns to true and leaves
        /// GrandTotalRows as it was.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public void SetMatrixTotal(AbstractUserContext userContext, string reportContextId, bool forRow, bool enable)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return;

            // A report without a matrix definition has nothing to toggle, so the call does nothing
            // and sends no event.
            if (reportDefinition.MatrixDefinition == null)
                return;

            if (forRow)
                reportDefinition.MatrixDefinition.GrandTotalRows = enable;
            else
                reportDefinition.MatrixDefinition.GrandTotalColumns = enable;

            // Unlike the dimension setters below, this runs on every call, even when the flag
            // already had the requested value. The cache is cleared before the event is sent, so a
            // client that reacts to the event does not get the previous output.
            ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
            ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
            {
                ReportContextId = reportContextId
            });
        }

        /// <summary>
        /// Turns percentage output on or off for one dimension, identified by dimensionId.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public void SetDimensionPercentage(AbstractUserContext userContext, string reportContextId,  string dimensionId, bool enable)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return;

            if (reportDefinition.MatrixDefinition == null)
                return;

            // The matrix definition decides whether anything changed. Only a true result clears
            // the cache and notifies clients, so a false result leaves both alone.
            if (reportDefinition.MatrixDefinition.SetDimensionPercentage(dimensionId, enable))
            {
                ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
                ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                {
                    ReportContextId = reportContextId
                });
            }
        }

        /// <summary>
        /// Turns the per-dimension total on or off. It follows the same pattern as
        /// SetDimensionPercentage: it clears the cache and notifies clients only when
        /// SetDimensionTotal returns true.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public void SetDimensionTotal(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enable)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return;

            if (reportDefinition.MatrixDefinition == null)
                return;

            if (reportDefinition.MatrixDefinition.SetDimensionTotal(dimensionId, enable))
            {
                ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
                ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                {
                    ReportContextId = reportContextId
                });
            }
        }

        /// <summary>
        /// Starts a property-editing session on any matrix element found by id and returns the
        /// registered context id. It returns null when the report, its matrix definition or the
        /// element is missing.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string GetMatrixElementEditContext(AbstractUserContext userContext, string reportContextId, string elementId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;

            if (report.MatrixDefinition == null)
                return null;

            object matrixElement = report.MatrixDefinition.GetElementById(elementId);
            if (matrixElement == null)
                return null;

            // The element is given the report's current field list before it is wrapped. A
            // dimension receives the list directly, and a SummarizedValueData passes it to its
            // ParentDimension. Any other element type gets no field list.
            var fields = report.GetReportFields();
            if (matrixElement is AbstractDimension)
                ((AbstractDimension)matrixElement).ReportFields = fields;
            else if(matrixElement is SummarizedValueData)
                ((SummarizedValueData)matrixElement).ParentDimension.ReportFields = fields;

            // The provider wraps the live matrix element itself, so edits made through the context
            // change the report definition directly.
            ReflectionContextProvider provider = new ReflectionContextProvider(matrixElement);
            string contextId = ContextProviderRegistration.RegisterContext(provider);

            // Each Update event from the editor clears the cache and notifies clients right away,
            // so changes appear while editing rather than only when the edit ends. Other event
            // types are ignored. The handler captures report and reportContextId from this call.
            provider.NodeChanged += delegate(IContextProvider sender, ContextProviderEventArgs args)
            {
                if (args.EventType == ContextProviderEventType.Update)
                {
                    ReportMatrixHelper.InvalidateCachedReportOutput(report);
                    ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                    {
                        ReportContextId = reportContextId
                    });
                }
            };

            // Once editing finishes, the provider removes itself from the registry by its own
            // ContextID, so the registration does not outlast the session.
            provider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
            {
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
            };

            return contextId;
        }

        /// <summary>
        /// Starts an edit session on a dimension's PercentConfig. No NodeChanged handler is
        /// attached here, so edits made through this context do not clear the cache or send a
        /// matrix event by themselves.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string GetPercentDimensionEditContext(AbstractUserContext userContext, string reportContextId, string dimensionId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;

            if (report.MatrixDefinition == null)
                return null;

            AbstractDimension dimension = null;

            // The as-cast turns any element that is not an AbstractDimension into null, which then
            // makes the method return null.
            object matrixElement = report.MatrixDefinition.GetElementById(dimensionId);
            if (matrixElement != null)
                dimension = matrixElement as AbstractDimension;
            if (dimension == null)
                return null;

            var fields = report.GetReportFields();
            dimension.ReportFields = fields;

            string contextId = null;

            // A context is created only while percentage computation is enabled on the dimension.
            // Otherwise contextId stays null and null is returned.
            if (dimension.ComputePercentageDimension)
            {
                ReflectionContextProvider provider = new ReflectionContextProvider(dimension.PercentConfig);
                contextId = ContextProviderRegistration.RegisterContext(provider);
                provider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
                {
                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                };
            }

            return contextId;
        }

        /// <summary>
        /// Same flow as GetPercentDimensionEditContext, but it edits TotalConfig and is gated on
        /// TotalDimension.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string GetTotalDimensionEditContext(AbstractUserContext userContext, string reportContextId, string dimensionId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;

            if (report.MatrixDefinition == null)
                return null;

            AbstractDimension dimension = null;

            object matrixElement = report.MatrixDefinition.GetElementById(dimensionId);
            if (matrixElement != null)
                dimension = matrixElement as AbstractDimension;
            if (dimension == null)
                return null;

            var fields = report.GetReportFields();
            dimension.ReportFields = fields;

            string contextId = null;

            // When TotalDimension is false, no provider is registered and the method returns null.
            if (dimension.TotalDimension)
            {
                ReflectionContextProvider provider = new ReflectionContextProvider(dimension.TotalConfig);
                contextId = ContextProviderRegistration.RegisterContext(provider);
                provider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
                {
                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                };
            }

            return contextId;
        }

        /// <summary>
        /// Asks the matrix definition to add a child under parentId, passing the report fields for
        /// the new element to use. It returns the new element's id.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddMatrixChildElement(AbstractUserContext userContext, string reportContextId, string parentId)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return null;

            if (reportDefinition.MatrixDefinition == null)
                return null;

            string elementId = reportDefinition.MatrixDefinition.AddChildElement(parentId, reportDefinition.GetReportFields());
            // A null id means nothing was added. In that case the cache is kept and no event is
            // sent, and the null goes back to the caller.
            if (elementId != null)
            {
                ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
                ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                {
                    ReportContextId = reportContextId
                });
            }

            return elementId;
        }

        /// <summary>
        /// Adds a row dimension whose concrete class is given by the type-name string. The
        /// AddXxxDimension wrappers below pass typeof(...).FullName here by way of AddDimension.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddMatrixRowDimension(AbstractUserContext userContext, string reportContextId, string type)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return null;

            if (reportDefinition.MatrixDefinition == null)
                return null;

            string elementId = reportDefinition.MatrixDefinition.AddRowDimension(type, reportDefinition.GetReportFields());
            // The cache is cleared and clients are notified only when an id came back.
            if (elementId != null)
            {
                ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
                ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                {
                    ReportContextId = reportContextId
                });
            }

            return elementId;
        }

        /// <summary>
        /// Column counterpart of AddMatrixRowDimension, with the same null-id rule.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddMatrixColumnDimension(AbstractUserContext userContext, string reportContextId, string type)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return null;

            if (reportDefinition.MatrixDefinition == null)
                return null;

            string elementId = reportDefinition.MatrixDefinition.AddColumnDimension(type, reportDefinition.GetReportFields());
            if (elementId != null)
            {
                ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
                ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                {
                    ReportContextId = reportContextId
                });
            }

            return elementId;
        }

        /// <summary>
        /// Each of these one-line wrappers picks a concrete dimension class and hands its full type
        /// name to AddDimension. That call routes the name to the row axis or the column axis.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddAllDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // AllDimension type name.
            return AddDimension(userContext, reportContextId, forRow, typeof(AllDimension).FullName);
        }

        [DoNotTranslateDate]
        [UserCheck]
        public string AddLabelDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // LabelDimension type name.
            return AddDimension(userContext, reportContextId, forRow, typeof(LabelDimension).FullName);
        }

        [DoNotTranslateDate]
        [UserCheck]
        public string AddFieldDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // AddFieldDimension maps to ByValueDimension.
            return AddDimension(userContext, reportContextId, forRow, typeof(ByValueDimension).FullName);
        }

        [DoNotTranslateDate]
        [UserCheck]
        public string AddDateDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // AddDateDimension maps to ByDateValueDimension.
            return AddDimension(userContext, reportContextId, forRow, typeof(ByDateValueDimension).FullName);
        }

        [DoNotTranslateDate]
        [UserCheck]
        public string AddAgingDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // AgingDimension type name.
            return AddDimension(userContext, reportContextId, forRow, typeof(AgingDimension).FullName);
        }

        [DoNotTranslateDate]
        [UserCheck]
        public string AddNumericRangeDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // NumericRangeDimension type name.
            return AddDimension(userContext, reportContextId, forRow, typeof(NumericRangeDimension).FullName);
        }

        [DoNotTranslateDate]
        [UserCheck]
        public string AddSummarizedValueDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // SummarizedValueDimension type name.
            return AddDimension(userContext, reportContextId, forRow, typeof(SummarizedValueDimension).FullName);
        }

        [DoNotTranslateDate]
        [UserCheck]
        public string AddCalculatedDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            // CalculatedDimension type name.
            return AddDimension(userContext, reportContextId, forRow, typeof(CalculatedDimension).FullName);
        }

        /// <summary>
        /// Routes on forRow: false goes to AddMatrixColumnDimension and true goes to
        /// AddMatrixRowDimension. For example, AddDateDimension(ctx, id, true) ends up as
        /// AddMatrixRowDimension(ctx, id, typeof(ByDateValueDimension).FullName). This method has
        /// no attributes of its own, unlike the wrappers that call it.
        /// </summary>
        public string AddDimension(AbstractUserContext userContext, string reportContextId, bool forRow, string typeName)
        {
            if (!forRow)
                return AddMatrixColumnDimension(userContext, reportContextId, typeName);
            else
                return AddMatrixRowDimension(userContext, reportContextId, typeName);
        }

        /// <summary>
        /// Moves an element one position up (up=true) or down within the matrix definition. The
        /// result is false when the report or matrix definition is missing or MoveElement reports
        /// no move.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public bool MoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId, bool up)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return false;

            if (reportDefinition.MatrixDefinition == null)
                return false;

            bool moved = reportDefinition.MatrixDefinition.MoveElement(elementId, up);
            // Only a real move clears the cache and notifies clients.
            if (moved)
            {
                ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
                ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                {
                    ReportContextId = reportContextId
                });
            }

            return moved;
        }

        /// <summary>
        /// Removes an element by id. It returns whether RemoveElement removed something and
        /// notifies only in that case.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public bool RemoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId)
        {
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition == null)
                return false;

            if (reportDefinition.MatrixDefinition == null)
                return false;

            bool removed = reportDefinition.MatrixDefinition.RemoveElement(elementId);
            if (removed)
            {
                ReportMatrixHelper.InvalidateCachedReportOutput(reportDefinition);
                ReportService.SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged()
                {
                    ReportContextId = reportContextId
                });
            }

            return removed;
        }

        /// <summary>
        /// Sends a platform event for a report context. With a current user context, the event is
        /// addressed by that user's account id together with the report context id. With no current
        /// user context, it is sent by report context id alone.
        /// </summary>
        public static void SendMatrixEvent(string reportContextId, IPlatformEvent message)
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            if (context == null)
                ClientEventsService.SendEvent(reportContextId, message);
            else
                ClientEventsService.SendEvent(context.GetAccount().AccountID, reportContextId, message);
        }

        /// <summary>
        /// Returns the report's table cell template. A report with no template yet is given
        /// TableTemplate.Default, which is stored on the report, so later calls return that same
        /// stored reference. It returns null only when the report is not found.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public TableTemplate GetCellTemplate(AbstractUserContext userContext, string reportContextId)
        {
            TableTemplate template = null;
            ReportDefinition reportDefinition = ReportHelper.GetReport(reportContextId);
            if (reportDefinition != null)
            {
                if (reportDefinition.CellTemplate == null)
                    reportDefinition.CellTemplate = TableTemplate.Default;
                template = reportDefinition.CellTemplate;
            }
            return template;
        }

        /// <summary>
        /// Adds a text data template at (row, column) of the report's table template and returns an
        /// edit context id for the new template. When GetReportTableTemplate yields null, nothing
        /// is added and null is returned.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddTextCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string contextId = null;
            TableTemplate template = GetReportTableTemplate(userContext, reportContextId);
            if (template != null)
            {
                // The Add*CellTemplate call returns the data template it created, and that
                // template is what gets opened for editing.
                var cellDataTemplate = template.AddTextCellTemplate(row, column);
                contextId = GetEditContextId(cellDataTemplate);
            }

            return contextId;
        }

        /// <summary>
        /// Same flow as AddTextCellTemplate, but adds a field data template.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddFieldCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string contextId = null;
            TableTemplate template = GetReportTableTemplate(userContext, reportContextId);
            if (template != null)
            {
                var cellDataTemplate = template.AddFieldCellTemplate(row, column);
                contextId = GetEditContextId(cellDataTemplate);
            }

            return contextId;
        }

        /// <summary>
        /// Same flow, adding an image data template.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddImageCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string contextId = null;
            TableTemplate template = GetReportTableTemplate(userContext, reportContextId);
            if (template != null)
            {
                var cellDataTemplate = template.AddImageCellTemplate(row, column);
                contextId = GetEditContextId(cellDataTemplate);
            }

            return contextId;
        }

        /// <summary>
        /// Same flow, adding a spacer data template.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddSpacerCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string contextId = null;
            TableTemplate template = GetReportTableTemplate(userContext, reportContextId);
            if (template != null)
            {
                var cellDataTemplate = template.AddSpacerCellTemplate(row, column);
                contextId = GetEditContextId(cellDataTemplate);
            }

            return contextId;
        }

        /// <summary>
        /// Single entry point for adding a data template to an intersection table template.
        /// isSummaryTemplate is passed to GetTableTemplate to choose which template receives the
        /// addition.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string AddIntersectionTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, AddTemplateType addTemplateType, bool isSummaryTemplate)
        {
            string contextId = null;
            TableTemplate template = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (template != null)
            {
                CellDataTemplate cellDataTemplate = null;
                // Maps each AddTemplateType to the matching Add*CellTemplate call on the chosen
                // template. For example, Image at (1, 2) calls AddImageCellTemplate(1, 2).
                switch (addTemplateType)
                {
                    case AddTemplateType.Text:
                        cellDataTemplate = template.AddTextCellTemplate(row, column);
                        break;

                    case AddTemplateType.Field:
                        cellDataTemplate = template.AddFieldCellTemplate(row, column);
                        break;

                    case AddTemplateType.Image:
                        cellDataTemplate = template.AddImageCellTemplate(row, column);
                        break;

                    case AddTemplateType.Spacer:
                        cellDataTemplate = template.AddSpacerCellTemplate(row, column);
                        break;
                }
                // Whatever the switch produced is passed on for an edit context id.
                contextId = GetEditContextId(cellDataTemplate);
            }

            return contextId;
        }

        /// <summary>
        /// Opens an edit session on the row or column slot at index in the report's table template.
        /// It returns null when there is no template or GetTableSlotInfo yields no slot.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string EditTableTemplateSlot(AbstractUserContext userContext, string reportContextId, int index, bool isRow)
        {
            string contextId = null;
            TableTemplate template = GetReportTableTemplate(userContext, reportContextId);
            if (template != null)
            {
                TableSlotInfo slot = template.GetTableSlotInfo(index, isRow, true);
                if (slot != null)
                {
                    // The slot object itself is wrapped, so edits change the template in place.
                    ReflectionContextProvider provider = new ReflectionContextProvider(slot);
                    contextId = ContextProviderRegistration.RegisterContext(provider);

                    provider.NodeChanged += delegate(IContextProvider sender, ContextProviderEventArgs args)
                    {
                    };

                    // The registration is removed when editing completes, keyed by the provider's
                    // own ContextID.
                    provider.AfterEditComplete += delegate(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
                    {
                        ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                    };
                }
            }

            return contextId;
        }

        /// <summary>
        /// Opens an edit session on the cell template at (row, column), following the same
        /// register-then-unregister-on-completion pattern as EditTableTemplateSlot. It returns null
        /// when no cell is returned.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string EditTableTemplateCell(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string contextId = null;
            TableTemplate template = GetReportTableTemplate(userContext, reportContextId);
            if (template != null)
            {
                CellTemplate cell = template.GetTableCellTemplate(row, column, true);
                if (cell != null)
                {
                    ReflectionContextProvider provider = new ReflectionContextProvider(cell);
                    contextId = ContextProviderRegistration.RegisterContext(provider);

                    provider.NodeChanged += delegate (IContextProvider sender, ContextProviderEventArgs args)
                    {
                    };

                    provider.AfterEditComplete += delegate (IContextProvider sender, ContextProviderEditCompleteEventArgs args)
                    {
                        ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                    };
                }
            }

            return contextId;
        }

        /// <summary>
        /// Opens an edit session on one data template inside a cell, chosen by index among the
        /// cell's data templates at (row, column).
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string EditTableTemplateCellData(AbstractUserContext userContext, string reportContextId, int row, int column, int index)
        {
            string contextId = null;
            TableTemplate template = GetReportTableTemplate(userContext, reportContextId);
            if (template != null)
            {
                CellDataTemplate dataTemplate = template.GetTableCellDataTemplate(row, column, index);
                // The data template is stamped with the report context id before its edit context
                // is created.
                dataTemplate.ReportContextId = reportContextId;
                contextId = GetEditContextId(dataTemplate);
            }

            return contextId;
        }

        /// <summary>
        /// Intersection variant of EditTableTemplateSlot. It selects the template through
        /// GetTableTemplate with isSummaryTemplate and hands the slot to RegisterContext instead of
        /// building the provider inline.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string EditIntersectionTableTemplateSlot(AbstractUserContext userContext, string reportContextId, int index, bool isRow, bool isSummaryTemplate)
        {
            string contextId = null;
            TableTemplate template = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (template != null)
            {
                TableSlotInfo slot = template.GetTableSlotInfo(index, isRow, true);
                contextId = RegisterContext(slot);
            }

            return contextId;
        }

        /// <summary>
        /// Intersection variant of EditTableTemplateCell. The template is chosen by
        /// isSummaryTemplate, and the cell goes to RegisterContext.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string EditIntersectionTableTemplateCell(AbstractUserContext userContext, string reportContextId, int row, int column, bool isSummaryTemplate)
        {
            string contextId = null;
            TableTemplate template = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (template != null)
            {
                CellTemplate cell = template.GetTableCellTemplate(row, column, true);
                contextId = RegisterContext(cell);
            }

            return contextId;
        }

        /// <summary>
        /// Intersection variant of EditTableTemplateCellData. The template is chosen by
        /// isSummaryTemplate, and the data template is stamped with the report context id before
        /// GetEditContextId is called.
        /// </summary>
        [DoNotTranslateDate]
        [UserCheck]
        public string EditIntersectionTableTemplateCellData(AbstractUserContext userContext, string reportContextId, int row, int column, int index, bool isSummaryTemplate)
        {
            string contextId = null;
            TableTemplate template = GetTableTemplate(userContext, reportContextId, isSummaryTemplate);
            if (template != null)
            {
                CellDataTemplate dataTemplate = template.GetTableCellDataTemplate(row, column, index);
                dataTemplate.ReportContextId = reportContextId;
                contextId = GetEditContextId(dataTemplate);
            }

            return contextId;
        }
        #endregion
    }
}
