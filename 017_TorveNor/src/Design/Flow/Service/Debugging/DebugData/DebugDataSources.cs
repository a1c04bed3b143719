using System;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Base class for debug data report data sources.
    /// </summary>
    /// <typeparam name="T">Any base type</typeparam>
    public abstract class DebugDataSourceBase<T> : ObjectCustomDataSource<T>
    {
        /// <summary>
        /// Gets a value indicating whether [flatten related objects].
        /// </summary>
        /// <value>
        /// <c>true</c> if [flatten related objects]; otherwise, <c>false</c>.
        /// </value>
		[PropertyHidden]
        public override bool FlattenRelatedObjects
        {
            // Related objects stay as references instead of being expanded into extra report
            // columns.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the debug id.
        /// </summary>
        /// <value>
        /// The debug id.
        /// </value>
        [NoRuntimeEditable]
		[PropertyHidden]
        public string DebugId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [include children].
		/// </summary>
		/// <value>
		/// <c>true</c> if [include children]; otherwise, <c>false</c>.
		/// </value>
		[PropertyClassification(10, "Include Child Contexts", new []{"Tracking Data"})]
		[WritableValue]
		public bool IncludeChildren { get; set; }
    }

    /// <summary>
    /// Base class for debug data report actions (links).
    /// </summary>
    /// <typeparam name="T">Any base type</typeparam>
    public abstract class DebugDataSourceWithActionsBase<T> : DebugDataSourceBase<T>, IReportFilterActionProvider
        where T:AbstractDebugEntity
    {
        /// <summary>
        /// Gets the objects to make actions/links on.
        /// </summary>
        /// <param name="data">The basic/raw data for the object.</param>
        /// <returns>
        /// The list of entities that will become actions on this data.
        /// </returns>
        public EntityReportAction[] GetEntities(DataRow data)
        {
            // The action target is read from the "Id" column, which must match GetKeyFields; a
            // non-string or missing value gives a null id.
            return new EntityReportAction[] { new EntityReportAction(typeof(T), data["Id"] as string) };
        }

        /// <summary>
        /// Gets the key fields that will be used by the actions.
        /// </summary>
        /// <returns></returns>
        public string[] GetKeyFields()
        {
            // Must name the same column GetEntities reads, or the actions lose their key.
            return new string[] { "Id" };
        }
    }

    /// <summary>
    /// Report data source for debug steps.
    /// </summary>
    [AutoRegisterReportElement("Step Executions", new[] { "Debugger" })]
    public sealed class DebugDataStepsDataSource : DebugDataSourceWithActionsBase<FlowDebugStepItem>
    {
        /// <summary>
        /// Gets the objects for report.
        /// </summary>
        /// <returns></returns>
        public override object[] GetObjectsForReport()
        {
			return GetFlowDebugSteps(DebugId, IncludeChildren);
        }

		/// <summary>
		/// Gets the flow debug steps.
		/// </summary>
		/// <param name="debugId">The debug id.</param>
		/// <param name="includeChildren">if set to <c>true</c> [include children].</param>
		/// <returns></returns>
		internal static FlowDebugStepItem[] GetFlowDebugSteps(string debugId, bool includeChildren)
		{
			// An empty or blank id, a record that is not found, or one that is not an
			// IDebugDataProvider all give an empty array, never null.
			var results = new List<FlowDebugStepItem>();
			if (!String.IsNullOrWhiteSpace(debugId))
			{
				// The record is fetched with the same false flag as every other lookup here; the
				// cast drops stored records that cannot list debug entities.
				var debugData = DebugDataStorage.Retrieve(debugId, false) as IDebugDataProvider;
				if (debugData != null)
				{
					// Only step items are kept; sub-context entries from the same listing are
					// filtered out here and reported by DebugSubContextsDataSource.
					results.AddRange((debugData.GetDebugData(includeChildren) ?? new AbstractDebugEntity[0]).OfType<FlowDebugStepItem>());
				}
			}

			return results.ToArray();
		}
    }

    /// <summary>
    /// Report data source for debug sub-contexts.
    /// </summary>
    [AutoRegisterReportElement("Sub Contexts", new[] { "Debugger" })]
    public sealed class DebugSubContextsDataSource : DebugDataSourceWithActionsBase<AbstractDebugEntity>
    {
        /// <summary>
        /// Gets the objects for report.
        /// </summary>
        /// <returns></returns>
        public override object[] GetObjectsForReport()
        {
            // Same lookup as the steps report, but it keeps AbstractDebugData entries
            // (sub-contexts) instead of step items.
            var results = new List<AbstractDebugEntity>();

            if (!String.IsNullOrWhiteSpace(DebugId))
            {
                var debugData = DebugDataStorage.Retrieve(DebugId, false) as IDebugDataProvider;
                if (debugData != null)
                {
					// A null listing counts as empty, so a provider with no data yields no rows.
					results.AddRange((debugData.GetDebugData(IncludeChildren) ?? new AbstractDebugEntity[0]).OfType<AbstractDebugData>());
                }
            }

            return results.ToArray();
        }
    }

    /// <summary>
    /// Report data source for debug inputs.
    /// </summary>
    [AutoRegisterReportElement("Input Data", new[] { "Debugger" })]
    public sealed class DebugInputsDataSource : ObjectCustomDataSource<DebugInputsDataItem>
    {
		/// <summary>
		/// Gets a value indicating whether [flatten related objects].
		/// </summary>
		/// <value>
		/// <c>true</c> if [flatten related objects]; otherwise, <c>false</c>.
		/// </value>
		public override bool FlattenRelatedObjects
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the debug id.
		/// </summary>
		/// <value>
		/// The debug id.
		/// </value>
		[NoRuntimeEditable]
		[PropertyHidden]
		public string DebugId { get; set; }

        /// <summary>
        /// Gets the objects for report.
        /// </summary>
        /// <returns></returns>
        public override object[] GetObjectsForReport()
        {
            var results = new List<DebugInputsDataItem>();

            if (!string.IsNullOrWhiteSpace(DebugId))
            {
                // No provider cast is needed here, since input values are read straight from the
                // stored entity.
                var debugData = DebugDataStorage.Retrieve(DebugId, false);
                if (debugData != null)
                {
                    // Null pairs are skipped. Values are formatted with "{0}", so a null value
                    // becomes an empty string instead of failing.
                    results.AddRange((debugData.InputValues ?? new ServiceLayer.Services.ContextData.DataPair[0]).Where(dp => dp != null).Select(dp => new DebugInputsDataItem { Name = dp.Name, ValueText = string.Format("{0}", dp.OutputValue) }));
                }
            }

            return results.ToArray();
		}
    }

	/// <summary>
	/// Report item for the debug inputs report.
	/// </summary>
	[DataContract]
	public sealed class DebugInputsDataItem
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the value text.
		/// </summary>
		/// <value>
		/// The value text.
		/// </value>
		[DataMember]
		public string ValueText { get; set; }
	}

    /// <summary>
    /// Report data source for debug outputs.
    /// </summary>
    [AutoRegisterReportElement("Output Data", new[] { "Debugger" })]
	public sealed class DebugOutputsDataSource : ObjectCustomDataSource<DebugOutputsDataItem>
    {
		/// <summary>
		/// Gets a value indicating whether [flatten related objects].
		/// </summary>
		/// <value>
		/// <c>true</c> if [flatten related objects]; otherwise, <c>false</c>.
		/// </value>
		public override bool FlattenRelatedObjects
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the debug id.
		/// </summary>
		/// <value>
		/// The debug id.
		/// </value>
		[NoRuntimeEditable]
		[PropertyHidden]
		public string DebugId { get; set; }

        /// <summary>
        /// Gets the objects for report.
        /// </summary>
        /// <returns></returns>
        public override object[] GetObjectsForReport()
        {
            var results = new List<DebugOutputsDataItem>();

            if (!string.IsNullOrWhiteSpace(DebugId))
            {
                var debugData = DebugDataStorage.Retrieve(DebugId, false);
                // A missing record and missing outputs both give an empty report.
                if (debugData != null && debugData.OutputValues != null)
                {
                    foreach (var item in debugData.OutputValues)
                    {
                        // Each entry pairs a path (Item1) with its values (Item2); empty or null
                        // groups add no rows.
                        if (item.Item2 != null && item.Item2.Length > 0)
                        {
                            // Every row repeats its group's path, so values from different paths
                            // that share a name stay apart.
                            results.AddRange(item.Item2.Where(dp => dp != null).Select(dp => new DebugOutputsDataItem { Path = item.Item1, Name = dp.Name, ValueText = string.Format("{0}", dp.OutputValue) }));
                        }
                    }
                }
            }

            return results.ToArray();
		}
    }

	/// <summary>
	/// Report item for the debug outputs report.
	/// </summary>
	[DataContract]
	public sealed class DebugOutputsDataItem
	{
		/// <summary>
		/// Gets or sets the item path.
		/// </summary>
		/// <value>
		/// The item path.
		/// </value>
		[DataMember]
		public string Path { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the value text.
		/// </summary>
		/// <value>
		/// The value text.
		/// </value>
		[DataMember]
		public string ValueText { get; set; }
	}

    /// <summary>
    /// Report data source for debug aggregation data.
    /// </summary>
    [AutoRegisterReportElement("Aggregated Data", new[] { "Debugger" })]
    public sealed class DebugAggregationDataSource : DebugDataSourceBase<DebugAggregationDataItem>
    {
        /// <summary>
        /// Gets the objects for report.
        /// </summary>
        /// <returns></returns>
        public override object[] GetObjectsForReport()
        {
            // The same step list as the steps report, so IncludeChildren affects these totals the
            // same way.
            var steps = DebugDataStepsDataSource.GetFlowDebugSteps(DebugId, IncludeChildren) ?? new FlowDebugStepItem[0];
            var cache = new Dictionary<string, DebugAggregationDataItem>();

            foreach (var item in steps)
            {
                // Steps with a blank type are left out, since the type is the grouping key.
                if (item != null && !string.IsNullOrWhiteSpace(item.StepType))
                {
                    // The first step of a type creates a zero record; later steps of that type
                    // update the same record.
                    var record = cache.ContainsKey(item.StepType) ? cache[item.StepType] : new DebugAggregationDataItem { StepTypeName = item.StepType, TotalExecutions = 0, TotalTime = TimeSpan.Zero };

                    record.TotalExecutions += 1;
                    // Durations add up, so with steps of 2s and 3s the record shows 2 executions
                    // and 5s.
                    record.TotalTime = record.TotalTime.Add(item.Duration);

                    // Writing back is needed only for a new record; existing ones are updated in
                    // place as references.
                    cache[item.StepType] = record;
                }
            }

            // Row order follows the dictionary's enumeration, not execution order.
            return cache.Values.ToArray();
        }
    }

	/// <summary>
	/// Report item for the debug aggregation report.
	/// </summary>
	[DataContract]
	public class DebugAggregationDataItem
	{
		/// <summary>
		/// Gets or sets the name of the step type.
		/// </summary>
		/// <value>
		/// The name of the step type.
		/// </value>
		[DataMember]
		public string StepTypeName { get; set; }

		/// <summary>
		/// Gets or sets the total executions.
		/// </summary>
		/// <value>
		/// The total executions.
		/// </value>
		[DataMember]
		public int TotalExecutions { get; set; }

		/// <summary>
		/// Gets or sets the total time.
		/// </summary>
		/// <value>
		/// The total time.
		/// </value>
		[DataMember]
		public TimeSpan TotalTime { get; set; }
	}

    /// <summary>
    /// Report data source for debug aggregation data based on a per-step basis.
    /// </summary>
    [AutoRegisterReportElement("Aggregated Step Data", new[] { "Debugger" })]
    public sealed class DebugStepAggregationDataSource : DebugDataSourceBase<DebugStepAggregationDataItem>
    {
        /// <summary>
        /// Gets the objects for report.
        /// </summary>
        /// <returns></returns>
        public override object[] GetObjectsForReport()
        {
            var steps = DebugDataStepsDataSource.GetFlowDebugSteps(DebugId, IncludeChildren) ?? new FlowDebugStepItem[0];
            var cache = new Dictionary<string, DebugStepAggregationDataItem>();

            foreach (var item in steps)
            {
                // Steps are filtered on a blank StepType, but grouping uses StepId below.
                if (item != null && !string.IsNullOrWhiteSpace(item.StepType))
                {
                    // Name and type come from the first execution seen for each StepId; later
                    // executions only add to the counts and time.
                    var record = cache.ContainsKey(item.StepId) ? cache[item.StepId] : new DebugStepAggregationDataItem { StepName = item.Name, StepTypeName = item.StepType, TotalExecutions = 0, TotalTime = TimeSpan.Zero };

                    record.TotalExecutions += 1;
                    record.TotalTime = record.TotalTime.Add(item.Duration);

                    // One row per step id: a step run three times gives TotalExecutions 3 and the
                    // sum of the three durations.
                    cache[item.StepId] = record;
                }
            }

            return cache.Values.ToArray();
        }
    }

	/// <summary>
	/// Report item for the debug aggregation by step report.
	/// </summary>
	[DataContract]
	public sealed class DebugStepAggregationDataItem : DebugAggregationDataItem
	{
		/// <summary>
		/// Gets or sets the name of the step.
		/// </summary>
		/// <value>
		/// The name of the step.
		/// </value>
		[DataMember]
		public string StepName { get; set; }
	}
}
