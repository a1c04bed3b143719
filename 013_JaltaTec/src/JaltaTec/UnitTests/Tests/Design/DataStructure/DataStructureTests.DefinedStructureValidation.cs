/*
 * Checks that saving a defined data structure flags duplicate member names and over-long type
 * names as invalid, and that members named after C# keywords still produce a generated type with
 * usable properties. Each test follows the same order: remove any stored structure with the test's
 * namespace and name, drop its database table, build a DefinedDataStructure in add mode, save it,
 * assert, then run the same cleanup again. Two tests reuse the name "TmpTest_DefinedData", so the
 * service entry and table derived from that name are shared between them. The cleanup at the start
 * of each test keeps a run independent of how the previous one ended.
 */
namespace JaltaTec.UnitTests.Tests.Design.DataStructure;

using System;
using System.Linq;
using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

public partial class DataStructureTests: AuthenticatedTest, IUnitTest
{
  /// <summary>
  /// Two members share the name "text1" but have different types (string and int). Saving is
  /// expected to mark the whole structure INVALID and attach a duplicate-name issue to the second
  /// member.
  /// </summary>
  public void TestDefinedDataStructureDuplicateMembers()
  {
    string typeName = "TmpTest_DefinedData";

    // The `as` cast yields null when the stored entry is not a DefinedDataStructure, and then the
    // removal below is skipped.
    DefinedDataStructure dds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as DefinedDataStructure;

    if (dds != null)
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);

    // The table name is derived from the type name by ORMEntityAttribute, and the existence check
    // means DeleteTable is only called on a table that is present.
    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    string tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
    {
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
    }

    // No StorageOption is set here, unlike the too-long-name test. Each member gets an explicit
    // Id, a new GUID in the 32-digit "N" format without dashes.
    DefinedDataStructure structure = new DefinedDataStructure
    {
      EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
      IsAddMode = true,
      DataTypeName = typeName,
      DataTypeNameSpace = TEST_NAMESPACE,
      Children = new DefinedDataTypeDataMember[]
      {
        new() { RelationshipName="text1", RelatedToDataType = typeof(string).FullName, Id=Guid.NewGuid().ToString("N") },
        new() { RelationshipName="text1", RelatedToDataType = typeof(int).FullName, Id=Guid.NewGuid().ToString("N") }
      }
    };
    // Store is called on the entity itself rather than through
    // DataStructureService.AddDataStructure, so validation results are read straight from this
    // instance.
    structure.Store();
    FrameworkUnitTestAssertion.Assert(structure.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
    // Only Children.Last(), the second "text1" entry, is checked. The reason is matched by the
    // substring "duplicated field name", so a longer message that contains the phrase still
    // passes.
    FrameworkUnitTestAssertion.Assert(structure.Children.Last().GetValidationIssues().Any(vi => vi.Reason.Contains("duplicated field name")), "Should have an error about duplicated field name");


    // The cleanup queries the service again rather than reusing dds, because dds was read before
    // Store ran and may not reflect what that call left behind.
    if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
  }

  /// <summary>
  /// The type name exceeds the validation limit, so the expected issue belongs to the structure
  /// itself and not to any member.
  /// </summary>
  public void TestDefinedDataStructureWithTooLongTypeName()
  {
    // The test depends only on the length of this name, not on its characters.
    string typeName = "TmpTest_TooLongDefinedDataStructureNameIsSpecifiedJhgWRTXFhrRxyjAHGaWXbSfSIuexYRpUVBKvhowdhbzAbzVnwTYMRCMQnIXlRqlFXYfOLBgnRifXvfvIYjZdqgnNGLvPgHQLKIuGcbeTSKVpvfxYfBrMDqBasewokTCLktZQrDzApYMNrfTedSoodFjhdgdtiiDrxtefXsDkzNIZolvDxnCBuWavcJTIzfXstwsPPaeK";

    DefinedDataStructure dds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as DefinedDataStructure;

    if (dds != null)
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    string tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
    {
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
    }

    // StorageOption is DatabaseStored, and the two members have distinct names and no Id. The only
    // fault left for validation to find is the name length.
    DefinedDataStructure structure = new DefinedDataStructure
    {
      EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
      IsAddMode = true,
      DataTypeName = typeName,
      DataTypeNameSpace = TEST_NAMESPACE,
      StorageOption = StorageOption.DatabaseStored,
      Children = new DefinedDataTypeDataMember[]
      {
        new() { RelationshipName="text1", RelatedToDataType = typeof(string).FullName },
        new() { RelationshipName="number1", RelatedToDataType = typeof(int).FullName }
      }
    };
    ((BaseORMEntity)structure).Store();
    // The casts pick the Store and State declared on BaseORMEntity and AbstractEntity. This only
    // changes behaviour if DefinedDataStructure hides those members with its own declarations.
    FrameworkUnitTestAssertion.Assert(((AbstractEntity)structure).State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
    // The reason must equal typeNameTooLongValidationMessage exactly, a member defined elsewhere
    // in this partial class. Changing the validation wording breaks this assertion.
    FrameworkUnitTestAssertion.Assert(structure.GetValidationIssues().Any(vi => vi.Reason.Equals(typeNameTooLongValidationMessage)), $"Should have had message that {typeNameTooLongValidationMessage}");


    if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
  }

  /// <summary>
  /// "class" and "catch" are reserved C# keywords. The structure is expected to be accepted, and
  /// its generated type should expose them as properties "Class" and "Catch".
  /// </summary>
  public void TestDefinedDataStructureMemberIsKeyword()
  {
    string typeName = "TmpTest_DefinedData";

    DefinedDataStructure dds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as DefinedDataStructure;

    if (dds != null)
    {
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
    }

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    string tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
    {
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
    }

    // Setting the properties after the initializer has the same effect as setting them inside it.
    var structure = new DefinedDataStructure { EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID };
    structure.IsAddMode = true;
    structure.DataTypeName = typeName;
    structure.DataTypeNameSpace = TEST_NAMESPACE;
    structure.Children = new[] {
                     new DefinedDataTypeDataMember {
                         RelationshipName = "class",
                         RelatedToDataType = typeof(string).FullName
                     },
                     new DefinedDataTypeDataMember {
                         RelationshipName = "catch",
                         RelatedToDataType = typeof(int).FullName
                     }
                 };

    // This goes through the service rather than Store. The result is then checked by reading it
    // back by namespace and name instead of inspecting the local instance.
    DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), structure);

    // If the stored entry is not a DefinedDataStructure, the `as` cast gives null and the
    // AssertNotNull below reports it.
    var newStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as DefinedDataStructure;
    FrameworkUnitTestAssertion.AssertNotNull(newStructure, "The data structure is not found");
    FrameworkUnitTestAssertion.Assert(newStructure.DataTypeName == typeName, "The data structure has a wrong name");
    FrameworkUnitTestAssertion.Assert(newStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
    // A count of 2 shows that neither keyword-named member was dropped during saving.
    FrameworkUnitTestAssertion.Assert(newStructure.Children.Length == 2, "The data structure has a wrong number of properties");

    // The runtime type is located by the structure's full type name. The second argument is passed
    // as true.
    Type t = TypeUtilities.FindTypeByFullName(newStructure.DataTypeFullName, true);
    FrameworkUnitTestAssertion.AssertNotNull(t, "The type is not available");
    // Type.GetProperty(string) matches names case-sensitively. Finding "Class" therefore shows
    // that the member name was capitalised, not merely stored as "class".
    FrameworkUnitTestAssertion.AssertNotNull(t.GetProperty("Class"), "The type does not have a property 'Class'");
    FrameworkUnitTestAssertion.AssertNotNull(t.GetProperty("Catch"), "The type does not have a property 'Catch'");

    if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);

  }

  /// <summary>
  /// "bool" and "int" are C# keywords that alias built-in types. The test expects them to become
  /// properties "Bool" and "Int" on the generated type.
  /// </summary>
  public void TestDefinedDataStructureMemberIsClassName()
  {
    string typeName = "TmpTest_DefinedData";

    DefinedDataStructure dds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as DefinedDataStructure;

    if (dds != null)
    {
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
    }

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    string tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
    {
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
    }

    var structure = new DefinedDataStructure { EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID };
    structure.IsAddMode = true;
    structure.DataTypeName = typeName;
    structure.DataTypeNameSpace = TEST_NAMESPACE;
    structure.Children = new[] {
                     new DefinedDataTypeDataMember {
                         // Member names and member types are independent here: the member named
                         // "bool" holds a string, and the one named "int" holds an int.
                         RelationshipName = "bool",
                         RelatedToDataType = typeof(string).FullName
                     },
                     new DefinedDataTypeDataMember {
                         RelationshipName = "int",
                         RelatedToDataType = typeof(int).FullName
                     }
                 };

    DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), structure);

    var newStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as DefinedDataStructure;
    FrameworkUnitTestAssertion.AssertNotNull(newStructure, "The data structure is not found");
    FrameworkUnitTestAssertion.Assert(newStructure.DataTypeName == typeName, "The data structure has a wrong name");
    FrameworkUnitTestAssertion.Assert(newStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
    FrameworkUnitTestAssertion.Assert(newStructure.Children.Length == 2, "The data structure has a wrong number of properties");

    Type t = TypeUtilities.FindTypeByFullName(newStructure.DataTypeFullName, true);
    // This checks the same null condition as the AssertNotNull used in the keyword test.
    FrameworkUnitTestAssertion.Assert(t != null, "The type is not available");
    FrameworkUnitTestAssertion.AssertNotNull(t.GetProperty("Bool"), "The type does not have a property 'Bool'");
    FrameworkUnitTestAssertion.AssertNotNull(t.GetProperty("Int"), "The type does not have a property 'Int'");

    // Cleanup is the same as in the other tests: remove the service entry first, then drop the
    // derived table if it exists.
    if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
      DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

    if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
      DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);

  }
}
