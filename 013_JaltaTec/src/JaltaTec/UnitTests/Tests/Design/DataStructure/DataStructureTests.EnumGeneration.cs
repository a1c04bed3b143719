/*
 * Tests enum and flow execution extension data structures end to end through DataStructureService.
 * Each test looks a structure up by TEST_NAMESPACE and name, saves or adds a definition, and reads
 * it back through the service. The enum tests then resolve the CLR type named by the stored
 * DataTypeFullName and compare the member names from Enum.GetValues with the defined value names.
 * The two enum generation tests share the name "TmpTest_Enum", so each removes any leftover
 * structure before saving and again at the end. TestEnumIsImported creates nothing and expects its
 * structure to exist already.
 */
using JaltaTec.UnitTests.Tests.Design.Flow;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        public void TestEnumIsGenerated()
        {
            string name = "TmpTest_Enum";
            // The "as" cast gives null when nothing is stored under this name, and also when a
            // structure of another kind has it. In that second case the removal below is skipped
            // and the stale structure stays.
            EnumDataType testStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as EnumDataType;
            if (testStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            // The new EnumDataType gets its folder, name and namespace before saving. Those two
            // values are the key that every later lookup and removal in this test uses.
            testStructure = new EnumDataType();
            testStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            testStructure.DataTypeName = name;
            testStructure.DataTypeNameSpace = TEST_NAMESPACE;

            // Three names are defined in declared order, "value1" to "value3". The checks below
            // compare against these names, both in count and in sequence.
            testStructure.Values = new EnumValue[] { new EnumValue { ValueName = "value1" }, new EnumValue { ValueName = "value2" }, new EnumValue { ValueName = "value3" } };

            // The returned structure is not used. The test reloads it by namespace and name, so
            // the checks see what the service stored rather than the local object.
            DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(), testStructure);
            EnumDataType newDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as EnumDataType;
            FrameworkUnitTestAssertion.AssertNotNull(newDataStructure, "The Enum type data structure is not found");
            string[] dsValues = DataStructureService.Instance.GetEnumValuesByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);
            FrameworkUnitTestAssertion.AssertNotNull(dsValues, "The Enum type data structure values can not be null");
            FrameworkUnitTestAssertion.Assert(dsValues.Length == testStructure.Values.Length, "The Enum type data structure has a wrong number of values");
            // SequenceEqual depends on order, so this passes only when the service returns the
            // values in the order they were saved.
            FrameworkUnitTestAssertion.Assert(dsValues.ToList().SequenceEqual(testStructure.Values.Select(ev => ev.ValueName)), "The Enum type data structure has a wrong set of values");
            // The type is found from DataTypeFullName on the reloaded structure, which is the only
            // place the test gets the generated type's name.
            Type realType = TypeUtilities.FindTypeByFullName(newDataStructure.DataTypeFullName, true); ;
            FrameworkUnitTestAssertion.Assert(realType != null, "The Enum type is not available");
            Array enumValues = Enum.GetValues(realType);
            FrameworkUnitTestAssertion.Assert(!enumValues.IsEmpty(), "The Enum type values can not be null");
            FrameworkUnitTestAssertion.Assert(enumValues.Length == testStructure.Values.Length, "The Enum type has a wrong number of values");
            List<string> enValues = new List<string>();
            // Each element of the untyped Array is a boxed enum value, and ToString on a defined
            // enum value gives its member name. For example, the member named value2 becomes
            // "value2".
            foreach (var ev in enumValues)
            {
                enValues.Add(ev.ToString());
            }

            // The names are sorted before comparing. "value1", "value2" and "value3" are already
            // in alphabetical order, so the sorted list must equal the declared sequence exactly.
            FrameworkUnitTestAssertion.Assert(enValues.OrderBy(ev => ev).SequenceEqual(testStructure.Values.Select(ev => ev.ValueName)), "The Enum type has a wrong set of values");

            // Cleanup runs only if the structure is still found. A failed assertion earlier would
            // stop this line from running, which is why each test also clears leftovers at its
            // start.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);
        }

        public void TestEnumIsReGenerated()
        {
            string name = "TmpTest_Enum";
            // Same leftover check as in TestEnumIsGenerated, under the same shared name.
            EnumDataType testStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as EnumDataType;
            if (testStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            testStructure = new EnumDataType();
            testStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            testStructure.DataTypeName = name;
            testStructure.DataTypeNameSpace = TEST_NAMESPACE;

            testStructure.Values = new EnumValue[] { new EnumValue { ValueName = "value1" }, new EnumValue { ValueName = "value2" }, new EnumValue { ValueName = "value3" } };

            // The first save uses SaveAndGetEnumStructure, and the later update uses
            // SaveEnumStructure on the reloaded object.
            DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(), testStructure);
            EnumDataType newDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as EnumDataType;
            FrameworkUnitTestAssertion.AssertNotNull(newDataStructure, "The Enum type data structure is not found");
            string[] dsValues = DataStructureService.Instance.GetEnumValuesByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);
            FrameworkUnitTestAssertion.AssertNotNull(dsValues, "The Enum type data structure values can not be null");
            FrameworkUnitTestAssertion.Assert(dsValues.Length == testStructure.Values.Length, "The Enum type data structure has a wrong number of values");
            FrameworkUnitTestAssertion.Assert(dsValues.ToList().SequenceEqual(testStructure.Values.Select(ev => ev.ValueName)), "The Enum type data structure has a wrong set of values");
            Type realType = TypeUtilities.FindTypeByFullName(newDataStructure.DataTypeFullName, true); ;
            FrameworkUnitTestAssertion.Assert(realType != null, "The Enum type is not available");
            Array enumValues = Enum.GetValues(realType);
            FrameworkUnitTestAssertion.Assert(!enumValues.IsEmpty(), "The Enum type values can not be null");
            FrameworkUnitTestAssertion.Assert(enumValues.Length == testStructure.Values.Length, "The Enum type has a wrong number of values");
            List<string> enValues = new List<string>();
            foreach (var ev in enumValues)
            {
                enValues.Add(ev.ToString());
            }

            // This comparison is not sorted. Enum.GetValues orders members by their underlying
            // value, so the check needs the generated type to number its members in declared
            // order.
            FrameworkUnitTestAssertion.Assert(enValues.SequenceEqual(testStructure.Values.Select(ev => ev.ValueName)), "The Enum type has a wrong set of values");

            string[] changedValues = new string[] { "changed1", "changed2" };
            // The replacement has both a different count (2 instead of 3) and different names. A
            // type or value list left over from the first save therefore cannot pass the checks
            // below.
            newDataStructure.Values = changedValues.Select(v => new EnumValue { ValueName = v } ).ToArray();

            // The update is saved on newDataStructure, the instance loaded from the service, so it
            // carries the stored identity rather than a fresh object.
            DataStructureService.Instance.SaveEnumStructure(UserContextHolder.GetCurrent(), newDataStructure);

            // The structure is reloaded after the update so the checks read persisted state, not
            // the mutated local object.
            EnumDataType newReGeneratedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as EnumDataType;
            FrameworkUnitTestAssertion.AssertNotNull(newReGeneratedDataStructure, "The changed Enum type data structure is not found");
            string[] reDsValues = DataStructureService.Instance.GetEnumValuesByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);
            FrameworkUnitTestAssertion.AssertNotNull(reDsValues, "The changed Enum type data structure values can not be null");
            // The expected count and names come from the changed values, so these checks
            // confirm the values call returns what was saved.
            FrameworkUnitTestAssertion.Assert(reDsValues.Length == changedValues.Length, "The changed Enum type data structure has a wrong number of values");
            FrameworkUnitTestAssertion.Assert(reDsValues.ToList().SequenceEqual(changedValues), "The changed Enum type data structure has a wrong set of values");
            // The type is resolved again from the regenerated structure. If it still resolved to
            // the earlier three-member type, the length check against 2 would fail.
            Type realRegeneratedType = TypeUtilities.FindTypeByFullName(newReGeneratedDataStructure.DataTypeFullName, true); ;
            FrameworkUnitTestAssertion.Assert(realRegeneratedType != null, "The changed Enum type is not available");
            Array enRegeneratedValues = Enum.GetValues(realRegeneratedType);
            FrameworkUnitTestAssertion.Assert(!enRegeneratedValues.IsEmpty(), "The changed Enum type values can not be null");
            FrameworkUnitTestAssertion.Assert(enRegeneratedValues.Length == changedValues.Length, "The changed Enum type has a wrong number of values");
            List<string> enRegeneratedValuesList = new List<string>();
            foreach (var ev in enRegeneratedValues)
            {
                enRegeneratedValuesList.Add(ev.ToString());
            }

            // "changed1" and "changed2" are already sorted, so sorting the enum names makes this
            // match the declared order of the changed values.
            FrameworkUnitTestAssertion.Assert(enRegeneratedValuesList.OrderBy(ev => ev).SequenceEqual(changedValues), "The changed Enum type has a wrong set of values");

            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);
        }

        public void TestEnumIsImported()
        {
            // This name differs from the temporary one, and the test neither creates nor removes
            // the structure. It relies on one already stored under TEST_NAMESPACE.
            string name = "UnitTestsEnumDataType";
            string[] values = new string[] { "value1", "value2", "value3" };
            EnumDataType savedStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as EnumDataType;
            FrameworkUnitTestAssertion.AssertNotNull(savedStructure, "The Enum type data structure is not found");
            FrameworkUnitTestAssertion.Assert(savedStructure.DataTypeName == name, "The Enum type data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(savedStructure.DataTypeNameSpace == TEST_NAMESPACE, "The Enum type data structure has a wrong namespace");
            FrameworkUnitTestAssertion.AssertNotNull(savedStructure.Values, "The Enum type data structure values can not be null");
            // The stored value names are sorted before comparing, so this check does not depend on
            // the order they were stored in. It needs the sorted result to equal "value1",
            // "value2", "value3".
            FrameworkUnitTestAssertion.Assert(savedStructure.Values.Select(v => v.ValueName).OrderBy(v => v).SequenceEqual(values), "The Enum type data structure has a wrong set of values");
            // The imported structure's full name must resolve to a loaded CLR type for
            // Enum.GetValues to run. An assertion that does not throw would let a null type reach
            // Enum.GetValues.
            Type realType = TypeUtilities.FindTypeByFullName(savedStructure.DataTypeFullName, true); ;
            FrameworkUnitTestAssertion.AssertNotNull(realType, "The Enum type is not available");
            Array enumValues = Enum.GetValues(realType);
            FrameworkUnitTestAssertion.Assert(!enumValues.IsEmpty(), "The Enum type values can not be null");
            FrameworkUnitTestAssertion.Assert(enumValues.Length == values.Length, "The Enum type has a wrong number of values");
            List<string> enValues = new List<string>();
            foreach (var ev in enumValues)
            {
                enValues.Add(ev.ToString());
            }

            FrameworkUnitTestAssertion.Assert(enValues.OrderBy(ev => ev).SequenceEqual(values), "The Enum type has a wrong set of values");
        }

        public void TestFlowExecutionExtensionDataStructurePass()
        {
            string name = "TmpTest_FlowExecExt";
            FlowExecutionExtensionDataStructure testExecutionExtension = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as FlowExecutionExtensionDataStructure;
            //delete if exists
            if (testExecutionExtension != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            //remove table if exists (in case there was a failure before or data structure was deleted manually)
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));
            // The table name comes from the type name through
            // ORMEntityAttribute.GetTableNameFromTypeName. It is kept in tableName and reused in
            // the final cleanup.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(name);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }
            //create a new data structure
            testExecutionExtension = new FlowExecutionExtensionDataStructure();
            testExecutionExtension.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            // IsAddMode is set before the structure is passed to AddDataStructure.
            testExecutionExtension.IsAddMode = true;
            testExecutionExtension.DataTypeName = name;
            testExecutionExtension.DataTypeNameSpace = TEST_NAMESPACE;
            testExecutionExtension.Children = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName },
                new DefinedDataTypeDataMember { RelationshipName = "number1", RelatedToDataType = typeof(int).FullName }
            };
            // The return value is ignored, and the structure is verified through a fresh lookup.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), testExecutionExtension);
            //check if the data structure exists
            FlowExecutionExtensionDataStructure testExtension = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as FlowExecutionExtensionDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(testExtension, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(testExtension.DataTypeName == name, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(testExtension.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Only the number of children is checked. Their names and related types are not
            // compared.
            FrameworkUnitTestAssertion.Assert(testExtension.Children.Length == 2, "The data structure has a wrong number of properties");
            //clear
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);
            // After the structure is removed, any table still present under the derived name is
            // dropped. This leaves no table to collide with the next run's setup.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }
    }
}
