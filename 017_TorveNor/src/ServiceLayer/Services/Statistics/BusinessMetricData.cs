/*
 * Lazily gathers statistics for one metric, folder and date range and exposes them as serialized
 * properties. Each property getter resolves the metric definition, fetches the statistics once,
 * and passes both to the handler, which computes the value. The handler is the one passed to the
 * constructor, or a new ClientStatisticMetricHandler when none was given.
 */
using System;
using TorveNor.Design.Flow.CoreSteps.Metro;
using System.Runtime.Serialization;
using System.ServiceModel;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Form;
using Welnotec.Components.Page;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [DataContract]
    [Writable]
    public class BusinessMetricData
    {
        [WritableValue]
        private string metricId;

        [WritableValue]
        private string folderId;

        [WritableValue]
        private ReportDateRange forDateRange;

        public BusinessMetricData()
        {

        }

        /// <summary>
        /// Both constructors store the same values; this one takes only the id from the given
        /// definition and does not keep the definition, so it is looked up again on first use.
        /// </summary>
        public BusinessMetricData(string folderId, ReportDateRange forDateRange, MetricDefinition def, IMetricDataHandler handler = null)
        {
            this.folderId = folderId;
            this.forDateRange = forDateRange;
            this.metricId = def.Id;
            this.handler = handler;
        }
        public BusinessMetricData(string folderId, ReportDateRange forDateRange, string metricId, IMetricDataHandler handler = null)
        {
            this.folderId = folderId;
            this.forDateRange = forDateRange;
            this.metricId = metricId;
            this.handler = handler;
        }

        MetricDefinition def;
        public MetricDefinition GetBusinessMetricDefinition()
        {
            // Looked up from the entity cache once and kept in def, which GetMetric also reads and
            // fills.
            if (def == null && this.metricId != null)
            {
                def = EntityCache<MetricDefinition>.GetCache().GetById(this.metricId);
            }
            return def;
        }

        ClientStatistic[] stats;
        private ClientStatistic[] GetStats()
        {
            // Statistics are fetched only on the first property read; later getters reuse this
            // array, so every property reflects the same fetch.
            if (this.stats != null)
            {
                return this.stats;
            }

            this.stats = GetHandler().FetchStatistics(folderId, forDateRange, GetMetric());
            return this.stats;
        }

        private IMetricDataHandler handler;
        private IMetricDataHandler GetHandler()
        {
            // No handler is cached here: when none was supplied, each call builds a new default
            // handler.
            return this.handler ?? new ClientStatisticMetricHandler();
        }

        private MetricDefinition GetMetric()
        {
            if (def != null)
            {
                return def;
            }

            // Unlike GetBusinessMetricDefinition, this fills def by fetching through the ORM
            // instead of the entity cache.
            ORM<MetricDefinition> orm = new ORM<MetricDefinition>();
            this.def = orm.Fetch(this.metricId, false, false);

            return this.def;
        }

        #region Interface Properties
        /// <summary>
        /// Setters are empty so incoming values are ignored on deserialization; every getter
        /// recomputes through the handler on each read.
        /// </summary>
        [DataMember]
        public int Count { get { return GetHandler().GetCount(folderId, forDateRange, GetMetric(), GetStats()); } set { } }

        [DataMember]
        public int Percentage { get { return GetHandler().GetPercentage(folderId, forDateRange, GetMetric(), GetStats()); } set { } }

        [DataMember]
        public int CurrentCount { get { return GetHandler().GetCurrentCount(folderId, forDateRange, GetMetric(), GetStats()); } set { } }

        [DataMember]
        public TimeSpan MinTime { get { return GetHandler().GetMinTime(folderId, forDateRange, GetMetric(), GetStats()); } set { } }

        [DataMember]
        public TimeSpan MaxTime { get { return GetHandler().GetMaxTime(folderId, forDateRange, GetMetric(), GetStats()); } set { } }

        [DataMember]
        public TimeSpan AvgTime { get { return GetHandler().GetAvgTime(folderId, forDateRange, GetMetric(), GetStats()); } set { } }

        [DataMember]
        public bool HasData { get { return GetHandler().HasData(folderId, forDateRange, GetMetric(), GetStats()); } set { } }
        #endregion
    }
}
