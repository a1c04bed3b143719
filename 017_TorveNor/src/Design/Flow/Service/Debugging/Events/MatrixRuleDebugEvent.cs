/*
 * Base debug event for matrix rules, carrying the rule ID, its tracking ID and the time the event
 * was created.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	/// <summary>
	/// Base class for Matrix rules debug events
	/// </summary>
	[DataContract]
	public class MatrixRuleDebugEvent : IPlatformEvent, ILocalPlatformEvent
	{
		[DataMember]
		public DateTime EventTime { get; set; }

		[DataMember]
		public string MatrixRuleTrackingId { get; set; }

		[DataMember]
		public string MatrixRuleId { get; set; }

		public MatrixRuleDebugEvent()
		{
			this.EventTime = DateUtilities.Now();
		}
		/// <summary>
		/// Chains to the parameterless constructor first, so EventTime is stamped from
		/// DateUtilities.Now before the IDs are set.
		/// </summary>
		internal MatrixRuleDebugEvent( string matrixRuleId , string matrixRuleTrackingId )
			: this()
		{
			this.MatrixRuleId = matrixRuleId;
			this.MatrixRuleTrackingId = matrixRuleTrackingId;
		}
	}
}
