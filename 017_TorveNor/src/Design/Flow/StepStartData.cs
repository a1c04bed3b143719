/*
 * Holds the key/value inputs a flow step starts with, with storage inherited from
 * KeyValueDictionary. It adds the flow and step tracking ids that tie the data to a run.
 * TrackingData and CurrentFlowStateData resolve that run's state through FlowEngine each time they
 * are read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Data;


namespace TorveNor.Design.Flow
{
	[Writable]
	public class StepStartData : KeyValueDictionary
	{
		/// <summary>
		/// Leaves both tracking ids null, so TrackingData returns null until FlowTrackingID is set.
		/// </summary>
		public StepStartData()
		{
		}


		/// <summary>
		/// The four data constructors differ only in the input shape passed to the base, and each
		/// records both tracking ids.
		/// </summary>
		public StepStartData(IDictionary<string, object> values, string flowTrackingId, string stepTrackingId) :
			base(values)
		{
			FlowTrackingID = flowTrackingId;
			StepTrackingID = stepTrackingId;
		}
		public StepStartData(DataPair[] values, string flowTrackingId, string stepTrackingId) : base(values)
		{
			FlowTrackingID = flowTrackingId;
			StepTrackingID = stepTrackingId;
		}
		public StepStartData(KeyValuePair<string, object>[] values, string flowTrackingId, string stepTrackingId) :
			base(values)
		{
			FlowTrackingID = flowTrackingId;
			StepTrackingID = stepTrackingId;
		}
		public StepStartData(KeyValuePairDataStructure[] values, string flowTrackingId, string stepTrackingId) :
			base(values)
		{
			FlowTrackingID = flowTrackingId;
			StepTrackingID = stepTrackingId;
		}

		/// <summary>
		/// Returns this instance, not a copy, so edits through Data change the object itself.
		/// </summary>
		public IDictionary<string, object> Data
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Builds a new array on each read. When GetDataValues returns null, the result is an empty
		/// array rather than null.
		/// </summary>
		public KeyValuePair<string, object>[] DataValues
		{
			get
			{
				if(GetDataValues() != null)
				{
					return GetDataValues().Select(k => new KeyValuePair<string, object>(k.Key, k.Value)).ToArray();
				}
				else
				{
					return new KeyValuePair<string, object>[0];
				}
			}
		}

		/// <summary>
		/// WritableValue sits on the backing fields, while the public properties wrap them without
		/// notification.
		/// </summary>
		[WritableValue]
		private string flowTrackingID;

		public string FlowTrackingID
		{
			get
			{
				return flowTrackingID;
			}
			set
			{
				flowTrackingID = value;
			}
		}
		[WritableValue]
		private string stepTrackingID;

		public string StepTrackingID
		{
			get
			{
				return stepTrackingID;
			}
			set
			{
				stepTrackingID = value;
			}
		}

        // not serialized, loaded on demand
        public AbstractFlowTrackingData TrackingData {
            get
            {
                if(FlowTrackingID == null) 
                {
                    return null;
                }
                // Asks FlowEngine on every read, and no result is cached here.
                return FlowEngine.GetFlowTrackingData(FlowTrackingID);
            }
        }
        
        public FlowStateData CurrentFlowStateData
        {
            get
            {
                // Null when FlowTrackingID is null or when the lookup returns null.
                return TrackingData?.LastFlowStateData;
            }
        }
	}
}
