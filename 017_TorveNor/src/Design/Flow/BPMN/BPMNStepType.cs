/*
 * Lists 39 BPMN step types, each tagged with a BPMNCategory string that groups it: five start
 * events, eight tasks, a sub-process, a call activity, three intermediate events, six gateways,
 * five data types and ten end events.
 */
namespace TorveNor.Design.Flow.BPMN
{
	#region Doc Updates
	/// <summary>
	/// The existing natural BPMN Step types.
	/// </summary>
	#endregion
	public enum BPMNStepType
	{
		/// <summary>
		/// Members have no explicit values, so StartEvent is 0 and each later member is one more,
		/// up to TerminateEndEvent at 38; inserting a member shifts every later value.
		/// </summary>
		[BPMNCategory("Start Event")]
		StartEvent,
		[BPMNCategory("Start Event")]
		ConditionalStartEvent,
		[BPMNCategory("Start Event")]
		EscalationStartEvent,
		[BPMNCategory("Start Event")]
		MessageStartEvent,
		[BPMNCategory("Start Event")]
		ParallelMultipleStartEvent,
		[BPMNCategory("Task")]
		Task,
		[BPMNCategory("Task")]
		ManualTask,
		[BPMNCategory("Task")]
		UserTask,
		[BPMNCategory("Task")]
		ServiceTask,
		[BPMNCategory("Task")]
		ScriptTask,
		[BPMNCategory("Task")]
		ReceiveTask,
		[BPMNCategory("Task")]
		SendTask,
		[BPMNCategory("Task")]
		BusinessRuleTask,
		/// <summary>
		/// SubProcess and CallActivity each sit alone in their own "Process" and "Activity"
		/// categories.
		/// </summary>
		[BPMNCategory("Process")]
		SubProcess,
		[BPMNCategory("Activity")]
		CallActivity,
		[BPMNCategory("Intermediate Event")]
		ErrorEvent,
		[BPMNCategory("Intermediate Event")]
		EscalationCatchEvent,
		[BPMNCategory("Intermediate Event")]
		EscalationThrowEvent,
		[BPMNCategory("Gateway")]
		Gateway,
		[BPMNCategory("Gateway")]
		ComplexGateway,
		[BPMNCategory("Gateway")]
		EventBasedGateway,
		[BPMNCategory("Gateway")]
		InclusiveGateway,
		[BPMNCategory("Gateway")]
		ParallelGateway,
		[BPMNCategory("Gateway")]
		ExclusiveGateway,
		[BPMNCategory("Data")]
		Data,
		[BPMNCategory("Data")]
		DataInput,
		[BPMNCategory("Data")]
		DataObject,
		[BPMNCategory("Data")]
		DataOutput,
		[BPMNCategory("Data")]
		DataStore,
		/// <summary>
		/// All ten end event types share the "End Event" category.
		/// </summary>
		[BPMNCategory("End Event")]
		EndEvent,
		[BPMNCategory("End Event")]
		CancelEndEvent,
		[BPMNCategory("End Event")]
		CompensationEndEvent,
		[BPMNCategory("End Event")]
		ErrorEndEvent,
		[BPMNCategory("End Event")]
		EscalationEndEvent,
		[BPMNCategory("End Event")]
		LinkEndEvent,
		[BPMNCategory("End Event")]
		MessageEndEvent,
		[BPMNCategory("End Event")]
		MultipleEndEvent,
		[BPMNCategory("End Event")]
		SignalEndEvent,
		[BPMNCategory("End Event")]
		TerminateEndEvent,
	}
}
