/*
 * Plain holder pairing a flow step with its flow and step tracking ids; every property is freely
 * settable.
 */
using TorveNor;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.Design.Flow
{
	public class PreviousStepToRun
	{
		public string FlowTrackingId  { get; set; }
		public string StepTrackingId { get; set; }
		public FlowStep Step { get; set; }

		public PreviousStepToRun()
		{

		}
	}
}
