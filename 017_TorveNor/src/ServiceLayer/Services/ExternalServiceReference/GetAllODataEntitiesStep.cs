/*
 * Reads entities from an OData entity set, either all at once or one page per call. Designer
 * settings choose whether navigation properties are expanded, either all of them or a list picked
 * from AllNavProperties. Turning on PaginateResults adds the "Max Results" and "Pagination
 * Position" inputs and the "Current Pagination Position" output. Without pagination, Run follows
 * next links through GetAllPages and returns every item. With pagination, each call returns one
 * page plus a position object that the flow must pass back in on its next call, and a null
 * position means there is nothing more.
 */
using TorveNor;
using TorveNor.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Microsoft.OData.Client;
using Microsoft.OData.Edm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    public class GetAllODataEntitiesStep : BaseODataStep, ISyncStep, IDataConsumer
    {
        private static Log log = new Log("OData Get All Step");

        public GetAllODataEntitiesStep() { }
        public GetAllODataEntitiesStep(string serviceRefId, string entitySetName) : base(serviceRefId, entitySetName) { }

        /// <summary>
        /// Run reads this flag first: when it is false, neither the all-entities flag nor the
        /// chosen list has any effect.
        /// </summary>
        [WritableValue]
        private bool includeRelatedEntities;
        [PropertyClassification(0, "Include Related Entities", new[] { "Settings" })]
        public bool IncludeRelatedEntities
        {
            get { return includeRelatedEntities; }
            set
            {
                includeRelatedEntities = value;
                OnPropertyChanged("IncludeRelatedEntities");
            }
        }

        [WritableValue]
        private bool includeAllRelatedEntities;
        [PropertyClassification(1, "Include All Related Entities", new[] { "Settings" })]
        [BooleanPropertyHidden("IncludeRelatedEntities", false)]
        public bool IncludeAllRelatedEntities
        {
            get { return includeAllRelatedEntities; }
            set
            {
                includeAllRelatedEntities = value;
                OnPropertyChanged("IncludeAllRelatedEntities");
            }
        }

        [WritableValue]
        private string[] navPropertiesToExpand;
        [PropertyClassification(2, "Related Entities to Include", new[] { "Settings" })]
        [BooleanPropertyHidden("IncludeRelatedEntities", false)]
        [BooleanPropertyHidden("IncludeAllRelatedEntities", true)]
        [CheckboxListEditor("AllNavProperties")]
        public string[] NavPropertiesToExpand
        {
            get { return navPropertiesToExpand; }
            set
            {
                navPropertiesToExpand = value;
                OnPropertyChanged("NavPropertiesToExpand");
            }
        }
        /// <summary>
        /// Gives the checkbox editor its choices: the navigation property names of the entity type.
        /// A missing type or any exception gives an empty list.
        /// </summary>
        [PropertyHidden()]
        public string[] AllNavProperties
        {
            get
            {
                try
                {
                    Type entityType = FindEntityType();
                    if (entityType == null)
                        return new string[0];
                    return ODataUtility.FindNavPropertiesOnType(entityType)
                        .Select(x => x.Property.Name).ToArray();
                }
                catch
                {
                    return new string[0];
                }
            }
        }

        [WritableValue]
        private bool paginate;
        /// <summary>
        /// Both InputData and OutcomeScenarios change shape with this flag, so the setter also
        /// raises change notifications for them.
        /// </summary>
        [PropertyClassification(5, "Paginate Results", new[] { "Settings" })]
        public bool PaginateResults
        {
            get { return paginate; }
            set
            {
                paginate = value;
                OnPropertyChanged("PaginateResults");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        public override string StepName
        {
            get
            {
                return "Get All From " + EntitySetName;
            }
        }

        /// <summary>
        /// These names are both the declared input/output names and the keys Run reads from
        /// data.Data, so a rename must keep both in step.
        /// </summary>
        private const string MAX_RESULTS_INPUT = "Max Results";
        private const string PAGINATION_POSITION_INPUT = "Pagination Position";
        private const string PAGINATION_POSITION_OUTPUT = "Current Pagination Position";

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                if (paginate)
                {
                    inputs.Add(new DataDescription((QuameVex)typeof(int), MAX_RESULTS_INPUT, false, true, false));
                    inputs.Add(new DataDescription(typeof(ODataPaginationPosition), PAGINATION_POSITION_INPUT));
                }
                return inputs.ToArray();
            }
        }
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                Type returnType = FindEntityType();
                if (returnType == null)
                    return new OutcomeScenarioData[0];
                // The main output is named after the entity set and carries the results array
                // built in Run.
                var outputs = new List<DataDescription>() { new DataDescription(returnType, EntitySetName, true) };
                if (paginate)
                {
                    outputs.Add(new DataDescription(typeof(ODataPaginationPosition), PAGINATION_POSITION_OUTPUT));
                }
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Success", outputs.ToArray()),
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            var contractAssembly = ServiceRef.GetAssembly();
            ODataEntitySetInfo entitySetInfo = ODataUtility.FindEntitySetInAssembly(contractAssembly, EntitySetName);
            if (entitySetInfo == null)
                throw new LoggedException("No entity set named '" + EntitySetName + "' found on " + ServiceRef.EntityName);

            Type containerType = ODataUtility.FindContainerType(contractAssembly);
            var container = CreateContainer(containerType);

            var dataServiceQuery = entitySetInfo.Property.GetValue(container) as DataServiceQuery;
            if (dataServiceQuery == null)
                throw new LoggedException("Couldn't find entity set '" + EntitySetName + "' on type " + containerType.FullName);
            if (paginate)
            {
                // If the Max Results value is absent or not an int, the as-cast gives null: no
                // $top is applied and no $skip page is ever generated.
                int? maxNumber = data.Data[MAX_RESULTS_INPUT] as int?;
                ODataPaginationPosition pagingPosition = data.Data[PAGINATION_POSITION_INPUT] as ODataPaginationPosition;
                string baseQueryUri = pagingPosition?.BaseQueryUri;
                // An empty or missing PagingInfo, including a null position, is treated as the
                // first call of a pagination run.
                if (string.IsNullOrEmpty(pagingPosition?.PagingInfo))
                {
                    // no paging info, assume this is first call.
                    log.Debug("Paginating: No page info, assuming this is the first call.");
                    // Expansion is applied only on the first call. Later calls use a server next
                    // link or a URI built from baseQueryUri, which already holds the expand
                    // options.
                    if (includeRelatedEntities)
                    {
                        if (includeAllRelatedEntities)
                            dataServiceQuery = ODataUtility.ExpandNavigationPropertiesOnQuery(dataServiceQuery,
                                EntitySetName, entitySetInfo.GetEntityType()) as DataServiceQuery;
                        else
                        {
                            if (navPropertiesToExpand != null && navPropertiesToExpand.Length > 0)
                                dataServiceQuery =
                                    ODataUtility.ExpandNavigationPropertiesOnQuery(dataServiceQuery, EntitySetName,
                                        entitySetInfo.GetEntityType(), navPropertiesToExpand) as DataServiceQuery;
                        }
                    }
                    // save base query uri for future calls
                    if (string.IsNullOrEmpty(baseQueryUri))
                    {
                        baseQueryUri = dataServiceQuery.RequestUri.AbsoluteUri;
                        log.Debug("Paginating: Setting base query URI " + baseQueryUri);
                    }
                    if (maxNumber != null)
                    {
                        // set request URI
                        var qb = HttpUtility.ParseQueryString(dataServiceQuery.RequestUri.Query);
                        qb["$top"] = maxNumber.Value.ToString();
                        var builder = new UriBuilder(dataServiceQuery.RequestUri);
                        builder.Query = qb.ToString();
                        var newUri = builder.Uri;
                        // The new URI is written into the query's RequestUri property by
                        // reflection.
                        dataServiceQuery.GetType().GetProperty("RequestUri").SetValue(dataServiceQuery, newUri);
                        log.Debug($"Paginating: Setting $top to Max Results ({maxNumber.Value}), new URI is {newUri?.AbsoluteUri}");
                    }
                }
                else
                {
                    // has paging info
                    dataServiceQuery.GetType().GetProperty("RequestUri").SetValue(dataServiceQuery, new Uri(pagingPosition.PagingInfo));
                    log.Debug("Paginating: Using next link " + dataServiceQuery?.RequestUri?.AbsoluteUri);
                }


                // Execute sends one request for the current page only, and the results are put
                // into an array so they can be counted and returned.
                var queryOperationResponse = dataServiceQuery.Execute();
                var results = queryOperationResponse.Cast<object>().ToArray();


                // The next link comes from the response's continuation, if the server paged its
                // answer; if it did not, the value is null.
                var nextLink = (queryOperationResponse as QueryOperationResponse)?.GetContinuation()?.NextLinkUri?.AbsoluteUri;
                // Running counts continue from the incoming position. For example,
                // ResultsSinceLastSkip 20 and TotalResults 120, followed by a 30-item page, give
                // 50 and 150.
                var resultsSinceLastSkip = (pagingPosition?.ResultsSinceLastSkip ?? 0) + results.Length;
                var totalResults = (pagingPosition?.TotalResults ?? 0) + results.Length;
                log.Debug($"Got {results?.Length ?? 0} results. Total results: {totalResults}. Since last skip: {resultsSinceLastSkip}.");
                ODataPaginationPosition next;
                // An empty page ends pagination at once, even if the server sent a next link.
                if(results.Length == 0)
                {
                    // no more data!
                    next = null;
                }
                else if(!string.IsNullOrEmpty(nextLink))
                {
                    // server told us where to go next
                    log.Debug("Got a nextlink: " + nextLink);
                    // A server next link takes priority, and its counts carry forward because no
                    // $skip of our own has been applied.
                    next = new ODataPaginationPosition
                    {
                        PagingInfo = nextLink,
                        ResultsSinceLastSkip = resultsSinceLastSkip,
                        TotalResults = totalResults,
                        BaseQueryUri = baseQueryUri
                    };
                }
                else if(ServiceRef.ServiceType != ODataServiceType.MsGraph && maxNumber != null
                    && resultsSinceLastSkip >= maxNumber.Value)
                {
                    // construct our own paging URL
                    var qb = HttpUtility.ParseQueryString(new Uri(baseQueryUri).Query);
                    qb["$top"] = maxNumber.Value.ToString();
                    qb["$skip"] = totalResults.ToString();
                    var builder = new UriBuilder(baseQueryUri);
                    builder.Query = qb.ToString();
                    var newUri = builder.Uri;
                    log.Debug($"Paginating: Received {resultsSinceLastSkip} of {maxNumber.Value} items. Generated next page URI: " + newUri?.AbsoluteUri);
                    // ResultsSinceLastSkip resets to 0 because the generated URI starts a new
                    // $skip window, while TotalResults keeps the full offset.
                    next = new ODataPaginationPosition
                    {
                        PagingInfo = newUri.AbsoluteUri,
                        ResultsSinceLastSkip = 0,
                        TotalResults = totalResults,
                        BaseQueryUri = baseQueryUri
                    };
                }
                else
                {
                    // A short page with no next link, or a run with no Max Results, is taken as
                    // the last page, and a null position tells the flow to stop.
                    next = null;
                    log.Debug($"Paginating: Received {resultsSinceLastSkip} of {Convert.ToString(maxNumber)} items since last skip. Done.");
                }

                // The position output is null when paging is done, so the flow can tell the last
                // page by that null.
                return new ResultData("Success", new[]
                {
                    new DataPair(EntitySetName, results),
                    new DataPair(PAGINATION_POSITION_OUTPUT, next),
                });
            }
            else
            {
                if (includeRelatedEntities)
                {
                    if (includeAllRelatedEntities)
                        dataServiceQuery = ODataUtility.ExpandNavigationPropertiesOnQuery(dataServiceQuery,
                            EntitySetName, entitySetInfo.GetEntityType()) as DataServiceQuery;
                    else
                    {
                        if (navPropertiesToExpand != null && navPropertiesToExpand.Length > 0)
                            dataServiceQuery =
                                ODataUtility.ExpandNavigationPropertiesOnQuery(dataServiceQuery, EntitySetName,
                                    entitySetInfo.GetEntityType(), navPropertiesToExpand) as DataServiceQuery;
                    }
                }

                log.Debug("Calling " + dataServiceQuery?.RequestUri?.AbsoluteUri + " and following nextlinks to retrieve all items");
                // GetAllPages is found and called by reflection on the query's runtime type; its
                // results are gathered into one array.
                var results = (dataServiceQuery.GetType().GetMethod("GetAllPages").Invoke(dataServiceQuery, null) as IEnumerable).Cast<object>().ToArray();
                return new ResultData("Success", new DataPair[]
                {
                    new DataPair(EntitySetName, results),
                });
            }

        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (FindEntityType() == null)
                issues.Add(new ValidationIssue(this, "Entity type not found", "", BreakLevel.Fatal));
            // In list mode with nothing chosen, Run expands nothing, so this setting is flagged as
            // a warning rather than as fatal.
            if(IncludeRelatedEntities && !IncludeAllRelatedEntities)
            {
                if(NavPropertiesToExpand == null || NavPropertiesToExpand.Length == 0)
                    issues.Add(new ValidationIssue(this, "No related entities chosen", "", BreakLevel.Warning, nameof(NavPropertiesToExpand)));
            }
            if (PaginateResults)
            {
                // The warning appears unless the step's output mapping has a change-value mapping
                // for the position output. The "!= true" also covers a null FlowStep or a null
                // mapping.
                if(FlowStep?.OutputMapping?.OfType<ChangeValueOutputMapping>().Any(x => x.OutputDataName == PAGINATION_POSITION_OUTPUT) != true)
                    issues.Add(new ValidationIssue(
                        "Double-check output mapping of Current Pagination Position",
                        "Pagination Position might not be mapped correctly. If the Pagination Position result of this step isn't used in the next call to this step, it might get the same results each time.",
                        BreakLevel.Warning
                        ));
            }
            return issues.ToArray();
        }
    }
}
