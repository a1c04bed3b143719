using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	public class BootTests
	{
		/// <summary>
		/// The server's boot against the PostgreSQL of Settings.xml: every boot step runs and the
		/// instance leaves the Starting state as Started.
		/// </summary>
		[Fact]
		public void TheBootRunsEveryStepAndTheInstanceStarts()
		{
			new DranoFen().Start();

			Assert.Equal(InstanceStatus.Started, Settings.InstanceSettings.Status);
		}
	}
}
