using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// The state of one debug session of a flow: what it was started with, whether it is to pause
	/// or is paused, its options and the breakpoints it ignores.
	/// </summary>
	[DataContract]
	public class FlowDebugInfo
	{
		/// <summary>
		/// The parameters the debug run was started with; null for a run started without them.
		/// </summary>
		[DataMember]
		public DebugParameters Parameters { get; set; }

		/// <summary>
		/// Set to pause the run at its next step.
		/// </summary>
		[DataMember]
		public bool PauseNow { get; set; }

		[DataMember]
		public FlowDebugOptions[] Options { get; set; }

		/// <summary>
		/// Where the run is paused; empty or null while it runs.
		/// </summary>
		[DataMember]
		public FlowPauseInfo[] PauseInfo { get; set; }

		[DataMember]
		public bool AllBreakpointsDisabled { get; set; }

		[DataMember]
		public string[] FlowsWithBreakpointsIgnored { get; set; }

		[DataMember]
		public FlowBreakpoint[] BreakpointsIgnored { get; set; }
	}
}
