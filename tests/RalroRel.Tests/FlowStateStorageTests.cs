using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class FlowStateStorageTests
	{
		private readonly ServerFixture server;

		public FlowStateStorageTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A flow state whose snapshot is followed by a corrupt record fails to load on every read, not
		/// only on the first.
		/// </summary>
		[Fact]
		public void AFlowStateWithACorruptRecordFailsOnEveryRead()
		{
			Assert.Null(server.Failure);
			string trackingId = Guid.NewGuid().ToString();
			ORM<FlowDataDeltaStorage> orm = new ORM<FlowDataDeltaStorage>();
			FlowDataDeltaStorage snapshot = new FlowDataDeltaStorage { FlowDataDeltaId = Guid.NewGuid().ToString(), PrimaryFlowTrackingId = trackingId, DeltaTimeStamp = DateTime.Now.AddMinutes(-1), DeltaData = WritableHelper.Write(new PrimaryFlowTrackingData(new Flow("Flow State Test"), trackingId)) };
			FlowDataDeltaStorage corrupt = new FlowDataDeltaStorage { FlowDataDeltaId = Guid.NewGuid().ToString(), PrimaryFlowTrackingId = trackingId, DeltaTimeStamp = DateTime.Now, DeltaData = WritableHelper.Write("not a delta") };
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				orm.Store(snapshot);
				orm.Store(corrupt);
				try
				{
					FlowStateStorageData state = new FlowStateStorageData { FlowTrackingId = trackingId };
					Assert.Throws<LoggedException>(() => state.PrimaryFlowData);
					Assert.Throws<LoggedException>(() => state.PrimaryFlowData);
				}
				finally
				{
					orm.Delete(snapshot);
					orm.Delete(corrupt);
				}
			}
		}
	}
}
