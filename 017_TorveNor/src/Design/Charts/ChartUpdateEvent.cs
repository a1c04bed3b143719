/*
 * Carries a chart's update to clients as a platform event: the chart id, its configuration, its
 * current data and personalization pairs, all marked for data-contract serialization.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Charts
{
    #region DataContracts
    /// <summary>
    /// Only members marked DataMember are serialized, and all four properties are marked.
    /// </summary>
    [DataContract]
    public class ChartUpdateEvent : IPlatformEvent
    {
        [DataMember]
        public String ChartId { get; set;}

        [DataMember]
        public ChartConfiguration Configuration { get; set; }

        [DataMember]
        public ChartRenderData[] CurrentData { get; set; }

        [DataMember]
        public DataPair[] Personalization { get; set; }
    }
    #endregion
}
