using System;
using System.Text;
using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class JsonDataStructureTests
	{
		private readonly ServerFixture server;

		public JsonDataStructureTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A data structure made from a JSON sample: its classes are stored as flow structures and
		/// compiled, and the root class holds the sample's members. A sample that is no JSON is
		/// refused as invalid.
		/// </summary>
		[Fact]
		public void AJsonSampleBecomesTypesAndABadOneIsRefused()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string name = "Door" + Guid.NewGuid().ToString("N").Substring(0, 8);
				JsonDataStructure structure = new JsonDataStructure { JsonDataStructureId = Guid.NewGuid().ToString(), EntityName = name, EntityFolderID = "COMPONENTS FOLDER", ClassesToGenerateFactories = new string[0] };
				structure.JsonData = Encoding.UTF8.GetBytes("{ \"id\": 1, \"name\": \"A green door\", \"tags\": [\"home\", \"green\"] }");
				string typeName = JsonDataStructureHelper.GenerateJsonDataStructure(structure);

				Type type = TypeUtilities.FindTypeByFullName(typeName, true);
				Assert.NotNull(type);
				Assert.Equal(typeof(string), type.GetProperty("name").PropertyType);
				Assert.Equal(typeof(string[]), type.GetProperty("tags").PropertyType);

				JsonDataStructure bad = new JsonDataStructure { JsonDataStructureId = Guid.NewGuid().ToString(), EntityName = name + "Bad", EntityFolderID = "COMPONENTS FOLDER", ClassesToGenerateFactories = new string[0] };
				bad.JsonData = Encoding.UTF8.GetBytes("<door>green</door>");
				BusinessRuleException refused = Assert.Throws<BusinessRuleException>(() => JsonDataStructureHelper.GenerateJsonDataStructure(bad));
				Assert.Contains("Invalid Json", refused.Message);
			}
		}
	}
}
