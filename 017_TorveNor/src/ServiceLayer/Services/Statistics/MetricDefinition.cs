/*
 * Defines business metrics as stored folder entities and exposes them to flows as a browsable tree
 * of statistic values. Each MetricDefinition carries a category, an optional sub category and a
 * name. When its additional-values flag is on, it can own a hidden evaluation flow, created on
 * demand and renamed after saves. BusinessMetricCategory walks those metrics from the entity cache
 * one path level at a time: GetSubItems lists children, and GetValue returns the next level or, at
 * a metric, a value from the metric data handler or from that evaluation flow. The two flow
 * behavior classes declare the inputs such flows receive.
 */
using TorveNor;
using TorveNor.Annotations;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    /// <summary>
    /// Persisted metric entity whose property setters raise PropertyChanged; its save hooks keep
    /// EntityName and the evaluation flow's name in step with the category, sub category and metric
    /// name.
    /// </summary>
    [CategoryClassification(0, "Setup")]
    [CategoryClassification(1, "Shape and Behavior")]
    [CategoryClassification(2, "Calculation")]
    [RestrictEntityFolder("METRICS_FOLDER_ID")]
    [ValidationRules]
    [Writable]
    [ORMEntity(OldName = "client_statistic_metric")]
    [DataContract]
    [Exportable]
    public class MetricDefinition : AbstractFolderEntity, INotifyPropertyChanged, IExportable
    {
        /// <summary>
        /// Primary key, also the prefix of the evaluation flow id built in FlowToEvaluateSlaData.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        string id;
        [DataMember]
        [PropertyHidden]
        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                this.id = value;
            }
        }

        [WritableValue]
        [ORMField]
        string categoryName;
        /// <summary>
        /// First path segment of EntityName and the top level of the BusinessMetricCategory tree.
        /// </summary>
        [DataMember]
        [EmptyStringRule]
        [PropertyClassification(0, "Metric Category", "Setup")]
        public string CategoryName
        {
            get { return categoryName; }
            set
            {
                categoryName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Optional middle level; when null, BusinessMetricCategory lists the metric directly under
        /// its category instead of under a sub category.
        /// </summary>
        [WritableValue] [ORMField] string subCategoryName;
        [DataMember] [PropertyClassification(1, "Metric Sub Category", "Setup")]
        public string SubCategoryName
        {
            get { return subCategoryName; }
            set
            {
                subCategoryName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pass-through override that only adds attributes; the value is rebuilt from the three
        /// name parts in BeforeSave.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }

            set
            {
                base.EntityDescription = value;
            }
        }

        /// <summary>
        /// Last path segment, and the name BusinessMetricCategory matches when it resolves a
        /// metric.
        /// </summary>
        [WritableValue] [ORMField] string metricName;
        [DataMember] [EmptyStringRule]
        [PropertyClassification(2, "Metric Name", "Setup")]
        public string MetricName
        {
            get { return metricName; }
            set
            {
                metricName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gates the evaluation flow: when false, FlowToEvaluateSlaData returns null and no
        /// additional values are listed or computed.
        /// </summary>
        [WritableValue] [ORMField] bool calculateAdditionalMetricValues;
        [PropertyClassification(1, "Calculate Additional Values", "Calculation")]
        public bool CalculateAdditionalMetricValues
        {
            get { return calculateAdditionalMetricValues; }
            set
            {
                calculateAdditionalMetricValues = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stored through a binary field converter as one array, so each
        /// FlowExecutionMetricActionDefinition must stay serializable.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(ORMBinaryFieldConverter))]
        FlowExecutionMetricActionDefinition[] _metricActions;
        [PropertyClassification(4, "Actions", "Setup")]
        public FlowExecutionMetricActionDefinition[] MetricActions 
        { 
            get { return this._metricActions; } 
            set 
            { 
                this._metricActions = value; 
                OnPropertyChanged(); 
            } }

        [WritableValue] [ORMField] bool showLinkToImplemenationModels;
        [DataMember] [PropertyClassification(5, "Show Links to Implementation Models", "Setup")]
        public bool ShowLinkToImplementationModels
        {
            get
            {
                return showLinkToImplemenationModels;
            }
            set
            {
                showLinkToImplemenationModels = value;
                OnPropertyChanged();
            }
        }

        [WritableValue] [ORMField] bool onlyComputedMetric;
        [DataMember] [PropertyClassification(5, "Do Not Store Metric Data", "Setup")]
        public bool OnlyComputedMetric
        {
            get
            {
                return onlyComputedMetric;
            }
            set
            {
                onlyComputedMetric = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the id of the evaluation flow's ElementRegistration; written by the
        /// FlowToEvaluateSlaData getter, read directly by AfterSave and GetExportEntities.
        /// </summary>
        [WritableValue] [ORMField] string flowToEvaluateSLAData;
        [BooleanPropertyHidden(nameof(CalculateAdditionalMetricValues), false)]
        [PropertyClassification(2, "Additional Values Flow", "Calculation")]
        public string FlowToEvaluateSlaData
        {
            get
            {
                // With the flag off, the stored id is not returned even if one was set earlier.
                if (!this.calculateAdditionalMetricValues)
                    return null;

                // The id comes only from the primary key, for example key "42" gives
                // "42.evaluateflow", so any value assigned through the setter is replaced on the
                // next read.
                string flowId = $"{GetPrimaryKeyValue()}.evaluateflow";
                ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                // An existing registration is reused, so repeated reads create the flow at most
                // once per key.
                if (orm.Exists(flowId, false))
                {
                    this.flowToEvaluateSLAData = flowId;
                    return this.flowToEvaluateSLAData;
                }
                else
                {
                    // create flow
                    string name = GetFlowName();
                    // A new flow holds just a start and an end step at fixed canvas positions,
                    // with EvaluatedMetricFlowBehavior supplying its inputs.
                    Flow flow = new Flow(name);
                    flow.SetFlowBehaviorType(typeof(EvaluatedMetricFlowBehavior));
                    flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.StartStep())
                    {
                        X = 100,
                        Y = 100,
                    });
                    flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.EndStep())
                    {
                        X = 300,
                        Y = 300,
                        
                    });
                    
                    // The registration is hidden, filed in the metrics folder and marked as a
                    // flow, and its component id is the same derived id.
                    ElementRegistration registration = new ElementRegistration();
                    registration.EntityFolderID = "METRICS_FOLDER_ID";
                    registration.Name = name;
                    registration.ComponentRegistrationId = flowId;
                    registration.ElementAttribute = new ElementType[] { ElementType.Flow };
                    registration.Hidden = true;
                    
                    // Saving happens inside a property getter under the current user context, so
                    // merely reading this property on an enabled metric can write configuration
                    // data; GetSubItems and GetValue read it this way.
                    ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.SaveWithConfigurationData(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), registration, Design.ConfigurationStorage.Attributes.WritableHelper.Write(flow));
                    this.flowToEvaluateSLAData = flowId;
                }

                return this.flowToEvaluateSLAData;
            }
            set
            {
                this.flowToEvaluateSLAData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Builds the path from the three parts; interpolated nulls become empty, so category
        /// "Sales", no sub category and metric "Orders" gives "Sales//Orders", then "Sales/Orders".
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            EntityName = $"{categoryName}/{subCategoryName}/{metricName}".Replace("//", "/");
        }

        /// <summary>
        /// Runs after the base save so GetFlowName sees the EntityName set in BeforeSave.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            if (this.calculateAdditionalMetricValues)
            {
                // An empty id means the getter has not yet created or found a flow, so there is
                // nothing to rename.
                if (string.IsNullOrEmpty(this.flowToEvaluateSLAData))
                    return;

                ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                ElementRegistration registration = orm.Fetch(this.flowToEvaluateSLAData, false);
                // Stores the registration only when its name actually differs.
                if (registration != null && registration.EntityName != GetFlowName())
                {
                    // change flow name
                    registration.EntityName = GetFlowName();
                    registration.Store();
                }
            }
        }

        /// <summary>
        /// Flow display name from ToString, for example EntityName "Sales/Orders" gives
        /// "Sales/Orders Evaluation Flow"; any remaining "//" becomes "-".
        /// </summary>
        private string GetFlowName() => $"{this.ToString().Replace("//", "-")} Evaluation Flow";

        /// <summary>
        /// Offers edit, which is the default grid action, and delete, whatever action types are
        /// requested.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new EditEntityAction(this.GetType(), "Edit Metric", null)
                {
                    IsDefaultGridAction = true
                },
                new DeleteEntityAction(this.GetType(), "Delete Metric", null)
            };
        }

        /// <summary>
        /// Falls back to the base text while EntityName is still null.
        /// </summary>
        public override string ToString() => EntityName ?? base.ToString();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets additional entities to export
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Reads the field rather than the property, so exporting never creates a flow; without
            // a stored id or registration nothing extra is exported.
            if (string.IsNullOrEmpty(this.flowToEvaluateSLAData))
                return new IORMEntity[] { };

            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            ElementRegistration registration = orm.Fetch(this.flowToEvaluateSLAData, false);
            if (registration != null)
            {
                return new IORMEntity[] { registration };
            }

            return new IORMEntity[] { };
        }
    }

    /// <summary>
    /// Behavior given to each generated evaluation flow: not user-selectable, kept out of recent
    /// results, inputs hidden and outputs unconstrained, so the flow may return any named values.
    /// </summary>
    public class EvaluatedMetricFlowBehavior : DefaultFlowBehavior
    {
        public override string Name => "Evalulated Metric Flow Behavior";

        public override bool IncludeInRecentResults => false;

        public override string GetUserMessage(Flow f)
        {
            return "Any data returned from flow will be available for metric display";
        }

        public override bool IsUserSettable => false;

        public override bool ShowFlowInputs => false;

        public override bool ConstrainFlowOutputs => false;

        /// <summary>
        /// Appends four inputs whose names match the DataPair names that
        /// BusinessMetricCategory.GetValue passes when it runs the flow; renaming one here requires
        /// renaming it there.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return base.ProcessInputDeclaration(flow, inputData)
                .Concat(new DataDescription[]
                {
                    new DataDescription(typeof(ReportDateRange), "DateRange"),
                    new DataDescription(typeof(MetricDefinition), "BusinessMetric"),
                    new DataDescription(typeof(string), "FolderId"),
                    new DataDescription(typeof(ClientStatistic), "StatisticData", true),
                }).ToArray();
        }
    }

    /// <summary>
    /// One flow-backed action of a metric, stored inside MetricActions; the shown code keeps only
    /// the name, category and flow id.
    /// </summary>
    [Writable]
    [DataContract, ValidationRules, Serializable]
    public class FlowExecutionMetricActionDefinition
    {
        [WritableValue]
        string name;
        [RequiredProperty("Please provide Action Name")]
        [PropertyClassification("Name", 0)]
        [DataMember]
        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }

        [WritableValue]
        string category;
        [PropertyClassification("Category", 1)]
        [DataMember]
        public string Category
        {
            get { return category; }
            set { this.category = value; }
        }

        [WritableValue]
        string flowId;
        [PropertyClassification("Flow", 2)]
        [DataMember]
        public string FlowId
        {
            get { return flowId; }
            set { this.flowId = value; }
        }

        public override string ToString()
        {
            // Name is the display text and may be null, because the required-property rule only
            // applies on validation.
            return Name;
        }
    }

    /// <summary>
    /// Behavior for flows started as metric tile actions; outputs are constrained, and the input
    /// names are exposed as constants for callers that supply them.
    /// </summary>
    public class FlowExecutionTileActionFlowBehavior : DefaultFlowBehavior
    {
        public const string METRIC_INPUT_NAME = "Metric";
        public const string FOLDER_ID_NAME = "FolderId";
        public override string Name => "Flow Execution Tile Action Flow Behavior";

        public override bool IncludeInRecentResults => false;

        public override string GetUserMessage(Flow f)
        {
            return base.GetUserMessage(f);
        }

        public override bool IsUserSettable => false;

        public override bool ShowFlowInputs => false;

        public override bool ConstrainFlowOutputs => true;

        public override OutcomeScenarioData[] DefaultOutputs => base.DefaultOutputs;

        /// <summary>
        /// Keeps the base inputs and adds the metric and folder id.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return new List<DataDescription>(base.ProcessInputDeclaration(flow, inputData)) {
                new DataDescription(typeof(MetricDefinition), METRIC_INPUT_NAME),
                new DataDescription(typeof(string), FOLDER_ID_NAME)
            }.ToArray();
        }
    }

    /// <summary>
    /// Data provider node whose depth depends on how many of its three path fields are set: none is
    /// the root, category is a category, piece2 is a sub category or metric, and piece3 is a metric
    /// under a sub category.
    /// </summary>
    [IgnoreClientData]
    public class BusinessMetricCategory : IDataProviderObject
    {
        /// <summary>
        /// Set by SetPath or by GetValue when it creates child nodes; internal so those
        /// initializers can fill them.
        /// </summary>
        [WritableValue]
        internal string category;
        [WritableValue]
        internal string piece2;
        [WritableValue]
        internal string piece3;

        /// <summary>
        /// Accepts and ignores the tag.
        /// </summary>
        public void SetTag(string tag)
        {
        }

        /// <summary>
        /// Drops the first dot-separated segment, for example "Business Metrics.Sales.Orders" sets
        /// category "Sales" and piece2 "Orders"; one segment or more than four leaves the fields
        /// unchanged.
        /// </summary>
        public void SetPath(string path)
        {
            if (path == "Business Metrics")
                return;
            var pathSplit = path.Split('.');
            if (pathSplit.Length == 2)
            {
                this.category = pathSplit[1];
                return;
            }
            else if (pathSplit.Length == 3)
            {
                this.category = pathSplit[1];
                this.piece2 =pathSplit[2];
                return;
            }
            else if (pathSplit.Length == 4)
            {
                this.category = pathSplit[1];
                this.piece2 = pathSplit[2];
                this.piece3 = pathSplit[3];
                return;
            }
        }

        /// <summary>
        /// Lists the children of this node, using the same level rules GetValue applies, so a
        /// listed name can be passed to GetValue.
        /// </summary>
        public DataDescription[] GetSubItems()
        {
            List<DataDescription> descriptions = new List<DataDescription>();
            if (string.IsNullOrEmpty(this.category))
            {
                // Root level: one entry per distinct category name among cached metrics.
                foreach (string s in EntityCache<MetricDefinition>.GetCache().AllEntities.Select(m => m.CategoryName).Distinct())
                {
                    descriptions.Add(new DataDescription(this.GetType(), s) { NestedVariableName = "Business Metric." + s});
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.piece2))
                {
                    foreach (MetricDefinition metric in EntityCache<MetricDefinition>.GetCache().AllEntities.Where(m => m.CategoryName == this.category))
                    {
                        // Category level: metrics without a sub category appear by metric name,
                        // and each sub category appears once, checked against names already added.
                        if (metric.SubCategoryName == null)
                        {
                            descriptions.Add(new DataDescription(this.GetType(), metric.MetricName) { NestedVariableName = "Business Metric." + this.category +"." + metric.MetricName});
                        }
                        else if (!descriptions.Where(d => d.Name == metric.SubCategoryName).Any())
                        {
                            descriptions.Add(new DataDescription(this.GetType(), metric.SubCategoryName) { NestedVariableName = "Business Metric." + this.category + "." + metric.SubCategoryName});
                        }
                    }
                }
                else
                {
                    // Third level: piece2 may name a metric or a sub category, and piece3 if set
                    // names a metric inside that sub category.
                    MetricDefinition metric = null;
                    if (!string.IsNullOrEmpty(this.piece3))
                    {
                        metric = EntityCache<MetricDefinition>.GetCache().AllEntities.Where(m => m.CategoryName == this.category && m.SubCategoryName == this.piece2 && m.MetricName == this.piece3).FirstOrDefault();
                    }
                    else
                    {
                        // Trying piece2 as a metric name first matches the category level, which
                        // lists metrics without a sub category by name.
                        metric = EntityCache<MetricDefinition>.GetCache().AllEntities.Where(m => m.CategoryName == this.category && m.MetricName == this.piece2).FirstOrDefault();
                        if (metric == null)
                        {
                            // Otherwise piece2 is a sub category and its metrics are listed as
                            // children.
                            foreach (MetricDefinition m in EntityCache<MetricDefinition>.GetCache().AllEntities.Where(m => m.CategoryName == this.category && m.SubCategoryName == this.piece2))
                            {
                                if (!descriptions.Where(d => d.Name == m.SubCategoryName).Any())
                                {
                                    descriptions.Add(new DataDescription(this.GetType(), m.MetricName) { NestedVariableName = "Business Metric." + this.category + "." + m.SubCategoryName + "." + m.MetricName });
                                }
                            }
                        }
                    }

                    // A resolved metric exposes the fixed statistic fields, all named by the
                    // constants at the end of the class.
                    if (metric != null)
                    {
                        descriptions.Add(new DataDescription(typeof(int), Count));
                        descriptions.Add(new DataDescription(typeof(int), CurrentCount));
                        descriptions.Add(new DataDescription(typeof(int), Percentage));
                        descriptions.Add(new DataDescription(typeof(TimeSpan), AvgTime));
                        descriptions.Add(new DataDescription(typeof(TimeSpan), MaxTime));
                        descriptions.Add(new DataDescription(typeof(TimeSpan), MinTime));
                        descriptions.Add(new DataDescription(typeof(bool), HasData));
                        descriptions.Add(new DataDescription(typeof(bool), HasNoData));
                        // Adds the outputs of the evaluation flow's first outcome scenario;
                        // reading FlowToEvaluateSlaData here may create the flow, and a missing
                        // flow or scenario adds nothing.
                        if (metric.CalculateAdditionalMetricValues)
                        {
                            Flow flow = FlowEngine.GetFlow(metric.FlowToEvaluateSlaData);
                            DataDescription[] newResults = flow?.OutcomeScenarios?.FirstOrDefault()?.OutputData;

                            descriptions.AddRange(newResults ?? new DataDescription[] { });
                        }
                    }
                }
            }

            return descriptions.ToArray();
        }

        /// <summary>
        /// Resolves a child by name with the same level rules as GetSubItems: above a metric it
        /// returns a new node one level deeper, at a metric it returns a statistic value, and null
        /// when nothing matches.
        /// </summary>
        public object GetValue(string name)
        {
            if (string.IsNullOrEmpty(this.category))
            {
                // Root: the name becomes the category of the child node.
                return new BusinessMetricCategory() { category = name };
            }
            else
            {
                if (string.IsNullOrEmpty(this.piece2))
                {
                    // Category: the name becomes piece2 even when it is a metric name, and the
                    // next call resolves it as a metric.
                    return new BusinessMetricCategory() { category = this.category, piece2 = name };
                }
                else
                {
                    MetricDefinition metric = null;
                    if (!string.IsNullOrEmpty(this.piece3))
                    {
                        metric = EntityCache<MetricDefinition>.GetCache().AllEntities.Where(m => m.CategoryName == this.category && m.SubCategoryName == this.piece2 && m.MetricName == this.piece3).FirstOrDefault();
                    }
                    else
                    {
                        metric = EntityCache<MetricDefinition>.GetCache().AllEntities.Where(m => m.CategoryName == this.category && m.MetricName == this.piece2).FirstOrDefault();
                        // piece2 is not a metric name, so it is taken as a sub category and the
                        // name becomes piece3 for the next level.
                        if (metric == null)
                        {
                            return new BusinessMetricCategory() { category = this.category, piece2 = this.piece2, piece3 = name };
                        }
                    }

                    if (metric == null)
                        return null;

                    // Statistics are fetched once per call with the folder id and date range held
                    // statically on BusinessMetricService, then passed to whichever handler method
                    // the name selects.
                    IMetricDataHandler dataHandler = BusinessMetricService.Handler;
                    var data = dataHandler.FetchStatistics(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric);

                    switch (name)
                    {
                        case Count:
                            return dataHandler.GetCount(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        case CurrentCount:
                            return dataHandler.GetCurrentCount(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        case Percentage:
                            return dataHandler.GetPercentage(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        case MinTime:
                            return dataHandler.GetMinTime(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        case MaxTime:
                            return dataHandler.GetMaxTime(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        case AvgTime:
                            return dataHandler.GetAvgTime(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        case HasData:
                            return dataHandler.HasData(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        case HasNoData:
                            // HasNoData has no handler method of its own; it is the negation of
                            // HasData.
                            return !dataHandler.HasData(BusinessMetricService.folderId, BusinessMetricService.dateRange, metric, data);
                        default:
                            // Any other name is looked up among the evaluation flow's results, so
                            // it only yields a value when additional values are enabled.
                            if (metric.CalculateAdditionalMetricValues)
                            {
                                // Runs the evaluation flow synchronously on every such request,
                                // handing over the already fetched statistics as StatisticData.
                                var flowResult = FlowEngine.StartSyncFlow(metric.FlowToEvaluateSlaData, new DataPair[] { new DataPair("DateRange", BusinessMetricService.dateRange), new DataPair("FolderId", BusinessMetricService.folderId), new DataPair("BusinessMetric", metric), new DataPair("StatisticData", data) });
                                if (flowResult == null || flowResult.ResultData == null)
                                    return null;
                                // Returns the first result whose name matches, or null if the flow
                                // produced none.
                                return flowResult.ResultData.FirstOrDefault(rd => rd.Name == name)?.OutputValue;
                            }
                            else
                            {
                                return null;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Writes are ignored, so values come only through GetValue.
        /// </summary>
        public void SetValue(string name, object value)
        {
        }

        /// <summary>
        /// Lists seven field names; HasNoData is not among them.
        /// </summary>
        public static string[] AllFields = new[]
        {
            Count, Percentage, CurrentCount, MinTime, MaxTime, AvgTime, HasData
        };

        /// <summary>
        /// Each constant is both a listed field name in GetSubItems and a case in GetValue, so
        /// changing one changes both.
        /// </summary>
        public const string Count = "Count";
        public const string Percentage = "Percentage";
        public const string CurrentCount = "CurrentCount";
        public const string MinTime = "MinTime";
        public const string MaxTime = "MaxTime";
        public const string AvgTime = "AvgTime";
        public const string HasData = "HasData";
        public const string HasNoData = "HasNoData";
    }
}
