/*
 * Internal constant names for the exception, started and completed flow statuses.
 */
namespace TorveNor.Design.Flow
{
	internal static class FlowDefinedStatus
	{
		public const string EXCEPTION_STATUS_NAME = "Exception";
		public const string STARTED_STATUS_NAME = "Started";
		public const string COMPLETED_STATUS_NAME = "Completed";
	}
}
