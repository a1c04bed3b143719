/*
 * Tests how flow structures become generated types. One test feeds a JSON sample to
 * JsonDataStructureHelper and inspects the structures and runtime types it defines. The other adds
 * a structure by hand and checks which int members come out nullable. Each test uses a random
 * namespace or name suffix so runs on the shared server do not collide, and removes what it
 * defined in a finally block.
 */
using System;
using System.Linq;
using System.Text;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class JsonFlowStructureTests
	{
		private readonly ServerFixture server;

		public JsonFlowStructureTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Each object of a JSON sample becomes a flow structure in the structure's namespace, named
		/// after its member in the singular and never as the member itself; the items of an array
		/// merge their members; a value null in part of the sample is nullable.
		/// </summary>
		[Fact]
		public void AJsonSampleBecomesFlowStructures()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string nameSpace = "JsonFlow" + Guid.NewGuid().ToString("N").Substring(0, 8);
				JsonDataStructure structure = new JsonDataStructure { JsonDataStructureId = Guid.NewGuid().ToString(), EntityName = "Order", DataTypeNamespace = nameSpace, EntityFolderID = "COMPONENTS FOLDER", AllowNullableValues = true, ClassesToGenerateFactories = new string[0] };
				// The sample nests an array of two objects under "Products" and "Product"; only
				// the second object has "code", so that member is missing from part of the sample.
				structure.JsonData = Encoding.UTF8.GetBytes("{ \"Products\": { \"Product\": [ { \"type\": \"DSL\" }, { \"type\": \"TV\", \"code\": 7 } ] } }");
				try
				{
					// The call returns the full name of the root structure, named after
					// EntityName.
					Assert.Equal(nameSpace + ".Order", JsonDataStructureHelper.GenerateJsonDataStructure(structure));
					// Assert.Equal on arrays also checks order: root first, then the object under
					// "Products" as "Product", then the array's items as "Product2".
					Assert.Equal(new[] { nameSpace + ".Order", nameSpace + ".Product", nameSpace + ".Product2" }, structure.DefinedDataStructureIds);

					SimpleFlowStructure wrapper = DataStructureService.Instance.GetDataStructureByNamespaceAndName(system, nameSpace, "Product") as SimpleFlowStructure;
					Assert.NotNull(wrapper);
					// The wrapper's one member is a list whose element type is the item structure.
					Assert.True(wrapper.Children.Single().IsList);
					Assert.Equal(nameSpace + ".Product2", wrapper.Children.Single().RelatedToDataType);

					Type item = TypeUtilities.FindTypeByFullName(nameSpace + ".Product2", true);
					Assert.NotNull(item);
					Assert.Equal(typeof(string), item.GetProperty("type").PropertyType);
					// "type" appears in both items and stays string; "code" is absent from the
					// first item and a number in the second, and with AllowNullableValues set it
					// must come out int? rather than int.
					Assert.Equal(typeof(int?), item.GetProperty("code").PropertyType);
				}
				finally
				{
					// All three names are removed even if generation stopped early;
					// structure.Delete then removes the JSON structure record itself.
					foreach (string name in new[] { "Order", "Product", "Product2" })
						DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(system, nameSpace, name);
					structure.Delete();
				}
			}
		}

		/// <summary>
		/// A member of a value type is nullable in the generated class only when it allows null.
		/// </summary>
		[Fact]
		public void AMemberIsNullableOnlyWhenItAllowsNull()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string name = "Counts" + Guid.NewGuid().ToString("N").Substring(0, 8);
				SimpleFlowStructure counts = new SimpleFlowStructure { DataTypeNameSpace = "NullableMembers", DataTypeName = name, EntityFolderID = "COMPONENTS FOLDER", IsAddMode = true };
				// Both members are int and differ only in AllowNull, so any difference in the
				// generated property types comes from that flag.
				counts.Children = new[]
				{
					new DefinedDataTypeDataMember { RelationshipName = "Given", RelatedToDataType = typeof(int).FullName },
					new DefinedDataTypeDataMember { RelationshipName = "Optional", RelatedToDataType = typeof(int).FullName, AllowNull = true }
				};
				try
				{
					DataStructureService.Instance.AddDataStructure(system, counts);
					// The test relies on the generated type being findable as soon as
					// AddDataStructure returns.
					Type type = TypeUtilities.FindTypeByFullName(counts.DataTypeFullName, true);
					Assert.Equal(typeof(int), type.GetProperty("Given").PropertyType);
					Assert.Equal(typeof(int?), type.GetProperty("Optional").PropertyType);
				}
				finally
				{
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(system, "NullableMembers", name);
				}
			}
		}
	}
}
