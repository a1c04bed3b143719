/*
 * Looks up metric data by name or id and builds display data for business-model flows.
 * GetBusinessModelDisplayData puts the folder, date range and metric handler into thread-static
 * fields for the length of the call, so code on the same thread can read them, and clears them in
 * a finally block. The form variant first pulls extra data from a diagram tile in the form
 * session, then takes the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.Metro;
using System.ServiceModel;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Services.Accounts;

using TorveNor.ServiceLayer.Utilities;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Form;
using Welnotec.Components.Page;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [RegisterUser]
    [AutoRegisterService("Business Metric Service", typeof(IBusinessMetricService))]
    public class BusinessMetricService : IBusinessMetricService
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, so requests on separate threads don't see
        /// each other's folder, range or handler.
        /// </summary>
        [ThreadStatic]
        internal static string folderId;

        [ThreadStatic]
        internal static ReportDateRange dateRange;

        [ThreadStatic]
        internal static IMetricDataHandler _handler;

        /// <summary>
        /// Falls back to a new ClientStatisticMetricHandler when no handler is set for the current
        /// thread.
        /// </summary>
        public static IMetricDataHandler Handler
        {
            get
            {
                return _handler ?? new ClientStatisticMetricHandler();
            }
        }

        public BusinessMetricData GetBusinessMetricData(AbstractUserContext userContext, string category, string subCategory, string metricName, ReportDateRange dateRange)
        {
            // The first cached definition matching all three names wins; any later duplicates are
            // never reached.
            var metricPath = TorveNor.Data.ORMapper.EntityCache<MetricDefinition>.GetCache().AllEntities
                .FirstOrDefault(m => m.CategoryName == category && m.SubCategoryName == subCategory && m.MetricName == metricName);

            if (metricPath == null)
            {
                throw new LoggedException("Metric Not Found " + category + "/" + subCategory + "/" + metricName);
            }

            return GetBusinessMetricDataById(userContext, metricPath.GetPrimaryKeyValue(false), dateRange);
        }

        public BusinessMetricData GetBusinessMetricDataById(AbstractUserContext userContext, string metricId, ReportDateRange dateRange)
        {
            var metricPath = TorveNor.Data.ORMapper.EntityCache<MetricDefinition>.GetCache().AllEntities
                .FirstOrDefault(m => m.Id == metricId);


            if (metricPath == null)
            {
                throw new LoggedException("Metric Not Found " + metricId);
            }

            // The result has no folder and no handler, so its properties are computed with a null
            // folder id by the default handler.
            return new BusinessMetricData(null, dateRange, metricId);
        }

        public DataPair[] GetFormBusinessModelDisplayData(AbstractUserContext userContext, FormBusinessModelExecutionData executionData)
        {
            // Runs when either id is set; when the tile is found, its data replaces any
            // AdditionalData the caller sent, with an empty array standing in for null.
            if(!string.IsNullOrEmpty(executionData.FormSessionInfoId) || !string.IsNullOrEmpty(executionData.ComponentId))
            {
                var sessionInfo = FormService.GetFormSessionInfo(executionData.FormSessionInfoId, true);
                if(sessionInfo != null)
                {
                    var diagramTile = sessionInfo.GetControlByComponentId<DiagramTileViewPart>(executionData.ComponentId);
                    if(diagramTile != null)
                    {
                        executionData.AdditionalData = diagramTile.GetDiagramTileData() ?? new DataPair[0];
                    }
                }
            }

            return GetBusinessModelDisplayData(userContext, executionData);
        }

        public DataPair[] GetBusinessModelDisplayData(AbstractUserContext userContext, BusinessModelExecutionData executionData)
        {
            //make sure to set this and make sure to clean up at the end
            BusinessMetricService.dateRange = executionData.DateRange;
            // Set before the try and reset in the finally, so any exit from the try clears these
            // thread-static values.
            folderId = executionData.CurrentFolderId;

            List<DataPair> displayData = new List<DataPair>();
            
            try
            {

                FlowStateData fakeFlowState = new FlowStateData();

                if (!string.IsNullOrEmpty(executionData.InputFlowId))
                {
                    try
                    {
                        // The input flow runs synchronously with the page context and folder, and
                        // its outputs seed the state the business model flow reads.
                        var result = FlowEngine.StartSyncFlow(executionData.InputFlowId, new DataPair[]
                        {
                            new DataPair("PageContextId", executionData.PageContextid),
                            new DataPair("FolderId", folderId),
                        });

                        if (result.ResultData != null)
                        {
                            Array.ForEach(result.ResultData, v => fakeFlowState.Add(v.Name, v.OutputValue));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed input flow doesn't stop the call; its message is returned under
                        // __inputFlowError and the model runs without those values.
                        displayData.Add(new DataPair("__inputFlowError", ex.Message));
                    }
                }

                if (executionData.AdditionalData != null)
                {
                    Array.ForEach(executionData.AdditionalData, v => fakeFlowState.Add(v.Name, v.OutputValue));
                }

                // Assigned after the input flow outputs and additional data, so the page context
                // from the request is what the flow sees.
                fakeFlowState["PageContextId"] = executionData.PageContextid;

                Design.Flow.Flow flow = FlowEngine.LoadFlowByID(executionData.BusinessModelFlowId, false, true, false);
                flow.GetFlowBehavior().ProcessInputValues(flow, fakeFlowState);

                //  Set the datahandler to one that supports Diagram Tiles
                if (flow.GetFlowBehavior() is Design.Flow.DiagramTile.FlowExecutionDiagramTileFlowBehavior)
                {
                    // Diagram tile flows swap this thread's handler so metric lookups during the
                    // call use flow execution data.
                    _handler = new FlowExecutionMetricDataHandler();
                }

                foreach (FlowStep step in flow.GetStepsOfType(typeof(IDisplayStep)))
                {
                    DataPair[] stepReturnValues = null;
                    DataPair stepReturnValuePair = null;

                    if (step.WrappedStep is IDisplayStep displayStep)
                    {
                        var startData = step.BuildMappingData(fakeFlowState);
                        // The pair and its array are kept so a metric id can be appended to this
                        // step's entry below instead of adding a second entry.
                        displayData.Add(stepReturnValuePair = new DataPair(step.Id, (stepReturnValues = displayStep.GetDisplayData(new StepStartData(startData.ToArray(), null, null))) ));
                    }

                    if (step.MetricMetricDefinition != null)
                    {
                        DataPair metricIdPair = new DataPair("__metricId", step.MetricMetricDefinition.Id);
                        DataPair[] metricIdPairs = new DataPair[] { metricIdPair };

                        if (stepReturnValuePair == null)
                        {
                            displayData.Add(new DataPair(step.Id, metricIdPairs));
                        }
                        else
                        {
                            // Example: display values [a, b] become [a, b, __metricId]; a step
                            // with a metric but no display step gets an entry holding only
                            // __metricId.
                            stepReturnValuePair.OutputValue = (stepReturnValues ?? new DataPair[0]).Concat(metricIdPairs).ToArray();
                        }
                    }
                }
            }
            finally
            {
                _handler = null;
                dateRange = null;
                folderId = null;
            }

            List<DataPair> containerReturn = new List<DataPair>();
            // Runs after the thread-static values are cleared; the result is the flow's entities
            // followed by one "business" pair holding all step data.
            containerReturn.AddRange(Design.Flow.Service.FlowEditService.Instance.OpenAndGetAllFlowEntities(userContext, executionData.BusinessModelFlowId));
            containerReturn.Add(new DataPair("business", displayData.ToArray()));
            return containerReturn.ToArray();
        }
    }
}
