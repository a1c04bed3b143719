/*
 * Checks that a data structure with one member name used twice is stored as invalid, and that this
 * does not stop a later valid structure from being compiled into a type. Both structures share one
 * random suffix, and the finally block removes both whatever the outcome.
 */
using System;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class DataStructureValidationTests
	{
		private readonly ServerFixture server;

		public DataStructureValidationTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A structure stored with one member name twice is marked invalid, so no class is generated
		/// for it: a structure added after it still compiles and gets its class.
		/// </summary>
		[Fact]
		public void AStructureWithADuplicatedMemberIsInvalidAndTheNextOneCompiles()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
				SimpleDataStructure twice = new SimpleDataStructure { DataTypeNameSpace = "DataStructureValidation", DataTypeName = "Twice" + suffix, EntityFolderID = "COMPONENTS FOLDER", IsAddMode = true };
				// Two members are both named Code with different types, which creates the
				// duplicate the test depends on.
				twice.Children = new[]
				{
					new DefinedDataTypeDataMember { RelationshipName = "Code", RelatedToDataType = typeof(string).FullName },
					new DefinedDataTypeDataMember { RelationshipName = "Code", RelatedToDataType = typeof(int).FullName }
				};
				SimpleDataStructure once = new SimpleDataStructure { DataTypeNameSpace = "DataStructureValidation", DataTypeName = "Once" + suffix, EntityFolderID = "COMPONENTS FOLDER", IsAddMode = true };
				once.Children = new[] { new DefinedDataTypeDataMember { RelationshipName = "Code", RelatedToDataType = typeof(string).FullName } };
				try
				{
					twice.Store();
					// Store returns normally here, and the duplicate shows only in the structure's
					// State.
					Assert.Equal(AbstractDataType.INVALID, twice.State);

					DataStructureService.Instance.AddDataStructure(system, once);
					// Finding a type under the second structure's full name shows that compiling
					// went on past the invalid structure.
					Assert.NotNull(TypeUtilities.FindTypeByFullName(once.DataTypeFullName, true));
				}
				finally
				{
					// Removal by namespace and the shared suffix deletes only the structures this
					// run created.
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(system, "DataStructureValidation", "Once" + suffix);
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(system, "DataStructureValidation", "Twice" + suffix);
				}
			}
		}
	}
}
