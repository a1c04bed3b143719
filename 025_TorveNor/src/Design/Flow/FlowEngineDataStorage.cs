/*
 * Wraps a flow engine's top tracking data as a cache value. Built from an engine, it keeps that
 * engine and takes its top tracking data. Built without arguments, it has no engine, and Engine
 * creates a FlowEngine from the stored data on first access, or returns null when there is no
 * data.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using System;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Mapping;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Xml.Schema;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class FlowEngineDataStorage : IConditionalShareCacheValue
    {

        [WritableValue]
        PrimaryFlowTrackingData data;



        
        FlowEngine engine;

        internal DateTime created = DateUtilities.FastNow();

        public FlowEngineDataStorage( FlowEngine engine )
        {
            this.engine = engine;
            data = engine.GetTopFlowTrackingData();
        }

        public FlowEngineDataStorage()
        {
            
        }
        public FlowEngine Engine
        {
            get{
                if (engine == null && data != null)
                {
                    engine = new FlowEngine(data);
                }
                return engine;
            }
        }

        public PrimaryFlowTrackingData Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Tells the Caching mechanism to synchronize this data to any other peers.
        /// </summary>
        public bool ShouldUpdatePeerCache()
        {
            // Peers are synchronized only once tracking data exists and reports that it has been
            // stored; with no data nothing is shared.
            if (Data == null) return false;
            return Data.HasBeenStored;
        }
    }
}
