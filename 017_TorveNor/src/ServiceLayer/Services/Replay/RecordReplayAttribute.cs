using System;

namespace TorveNor.ServiceLayer.Services.Replay
{
	/// <summary>
	/// Marks a service whose calls the Replay Service may record and play back.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
	public class RecordReplayAttribute : System.Attribute
	{
	}
}
