using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.DataForm;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[ORMEntity("ralrorel_test_data_form")]
	[DataContract]
	public class TestDataFormRecord : DataFormBaseType
	{
	}

	[Collection("Server")]
	public class DataFormRecordTests
	{
		private readonly ServerFixture server;

		public DataFormRecordTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The Copy action of a stored form record adds a second record in its folder and keeps the
		/// first.
		/// </summary>
		[Fact]
		public void CopyAddsARecordAndKeepsTheFirst()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Data Form Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				TestDataFormRecord record = new TestDataFormRecord { Id = SequentialGuid.NewGuid().ToString(), EntityFolderID = folder, EntityName = "Order", AutoEditFlowId = SequentialGuid.NewGuid().ToString() };
				record.Store();

				SimpleAction copy = Assert.IsType<SimpleAction>(record.GetActions(system, null).Single(a => a.Name == "Copy"));
				copy.Process(system, record.Id);

				// Read on another thread, as the folder view that follows would be: this thread still
				// holds what it made in the folder it created.
				TestDataFormRecord[] records = Task.Run(() => new ORM<TestDataFormRecord>().Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folder))).Result;
				Assert.Equal(2, records.Length);
				Assert.Contains(records, r => r.Id == record.Id);
				Assert.All(records, r => Assert.Equal("Order", r.EntityName));
			}
		}
	}
}
