using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class DataStructureKindsTests
	{
		private readonly ServerFixture server;

		public DataStructureKindsTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A folder entity data structure (kept in its own table, not among the plain defined
		/// structures) gets its class in the data structures' code bucket, generated from its own
		/// template as a folder entity; an instance is stored through its data service and read back.
		/// </summary>
		[Fact]
		public void AFolderEntityStructureGetsItsClassAndStoresAnInstance()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string name = "Ticket" + Guid.NewGuid().ToString("N").Substring(0, 8);
				FolderEntityDataStructure structure = new FolderEntityDataStructure { DataTypeNameSpace = "DataStructureKinds", DataTypeName = name, EntityFolderID = "COMPONENTS FOLDER", IsAddMode = true };
				structure.Children = new[] { new DefinedDataTypeDataMember { RelationshipName = "Title", RelatedToDataType = typeof(string).FullName } };
				try
				{
					DataStructureService.Instance.AddDataStructure(system, structure);

					Type type = TypeUtilities.FindTypeByFullName("DataStructureKinds." + name, true);
					Assert.NotNull(type);
					Assert.True(typeof(AbstractDefinedFolderEntity).IsAssignableFrom(type));
					AbstractDefinedFolderEntity ticket = (AbstractDefinedFolderEntity)Activator.CreateInstance(type);
					ticket.EntityFolderID = "COMPONENTS FOLDER";
					type.GetProperty("Title").SetValue(ticket, "Broken door");
					Type service = TypeUtilities.FindTypeByFullName("DataStructureKinds." + name + "DataService", true);
					string id = (string)service.GetMethod("Save" + name).Invoke(null, new object[] { ticket });

					object stored = new DynamicORM().Fetch(type, id);
					Assert.Equal("Broken door", type.GetProperty("Title").GetValue(stored));
				}
				finally
				{
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(system, "DataStructureKinds", name);
				}
			}
		}
	}
}
