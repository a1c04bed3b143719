/*
 * Exercises list (one-to-many) members on defined data structures in four tests. The first stores
 * a record holding an array of related records through DynamicORM and reads it back. The second
 * expects a defined structure to be rejected when an enum already has its name. The third expects
 * two members with the same name to leave the structure invalid. The fourth checks that an
 * existing structure exposes its list member as an array-typed property. Every test needs the
 * structure "UnitTestsDefinedDataStored" in TEST_NAMESPACE to exist, and the tests that create
 * definitions remove them again in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Decisions.UnitTests.Tests;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Xml;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure {
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest {


        #region TestDefinedDataStructureWithOneToManyRelationship
        /// <summary>
        /// Round trip for a list member. A temporary database-stored structure gets a list member
        /// "Customers" that points at the related structure, plus a decimal "Amount". One instance
        /// holding one related record is stored, fetched back by its ID, and every value is
        /// compared with what was set.
        /// </summary>
        public void TestDefinedDataStructureWithOneToManyRelationship() {
            var dataStoredDsName = "UnitTestsDefinedDataStored";
            var testDsName = "TmpTest_DefinedDataStructure";

            // The related structure is not created here, so it must already exist; the rest of the
            // test reads its DataTypeFullName and would fail without it.
            DefinedDataStructure definedRelatedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStoredDsName) as DefinedDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(definedRelatedDataStructure, testDsName + " Data Structure should not be null");
            DefinedDataStructure testDefinedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDsName) as DefinedDataStructure;
            // A definition left by an earlier run is removed first, because the structure below is
            // added in add mode under the same namespace and name.
            if (testDefinedDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDsName);

            // rare case: the table was left after the previous run
            string connStr = Settings.GetSettings().GetDatabaseConnectionString();
            // The table name is derived from the type name alone, so a table left behind by an
            // earlier run would otherwise be picked up by the new structure.
            var tableName = ORMEntityAttribute.GetTableNameFromTypeName(testDsName);
            if (DynamicORM.DatabaseDriver.DoesTableExist(connStr, tableName))
            {
                DynamicORM.DatabaseDriver.DeleteTable(connStr, tableName);
            }

            string tableNameDef = ORMEntityAttribute.GetTableNameFromTypeName(testDsName);
            if (DynamicORM.DatabaseDriver.DoesTableExist(connStr, tableNameDef))
            {
                DynamicORM.DatabaseDriver.DeleteTable(connStr, tableNameDef);
            }


            // to avoid "Can't initialize class ..." exception just add at least one property with a standard type
            DefinedDataTypeDataMember newProp = new DefinedDataTypeDataMember(){RelatedToDataType = definedRelatedDataStructure.DataTypeFullName, RelationshipName = "Customers", IsList=true};

            // The definition has exactly two children, the list member and the decimal member,
            // which is why the check after reloading expects Children.Length to be 2.
            DefinedDataStructure _dataStructure = new DefinedDataStructure {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = testDsName,
                DataTypeNameSpace = DataStructureTests.TEST_NAMESPACE,
                StorageOption = StorageOption.DatabaseStored,
                Children = new DefinedDataTypeDataMember[] {
                newProp,
                new DefinedDataTypeDataMember() { RelationshipName = "Amount", RelatedToDataType = typeof(decimal).FullName }}            };
            // Everything after the add runs inside try so the finally block removes the definition
            // even when an assertion fails partway.
            try {
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), _dataStructure);

                // The definition is read back from the service, not taken from the local object,
                // so the checks cover what was actually persisted.
                DefinedDataStructure dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDsName) as DefinedDataStructure;
                FrameworkUnitTestAssertion.AssertNotNull(dataStructure, testDsName + " data structure is not found");
                FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeName == testDsName, "The data structure has a wrong name. Expected " + testDsName + " and Actual " + dataStructure.DataTypeName);
                FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeNameSpace == DataStructureTests.TEST_NAMESPACE, "The data structure has a wrong namespace");
                FrameworkUnitTestAssertion.Assert(dataStructure.Children.Length == 2, "The data structure has a wrong number of properties");

                // The runtime type generated for the definition is looked up by its full name;
                // instances are then built from it with reflection, since the test has no
                // compile-time type.
                Type dstype = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                FrameworkUnitTestAssertion.AssertNotNull(dstype, "The type is not available");

                Type relatedDsType = TypeUtilities.FindTypeByFullName(definedRelatedDataStructure.DataTypeFullName, true);
                FrameworkUnitTestAssertion.AssertNotNull(relatedDsType, "The type is not available");
                // A related record is created and filled by property name; Age, Salary and Name
                // are the values checked after the fetch.
                object person1 = Activator.CreateInstance(relatedDsType);

                int expectedAge = 22;
                DataUtilities.SetValue(person1, "Age", expectedAge);

                decimal expectedSalary = new decimal(2000);
                DataUtilities.SetValue(person1, "Salary", expectedSalary);

                string expectedName = "Glenn";
                DataUtilities.SetValue(person1, "Name", expectedName);

                object p1 = Activator.CreateInstance(dstype);
                // The ID is a fresh GUID string and is the key passed to Fetch below, so each run
                // stores and reads its own row.
                string uid1 = Guid.NewGuid().ToString();
                DataUtilities.SetValue(p1, "ID", uid1);

                // new decimal(1.02) converts from a double and rounds to 15 significant digits,
                // giving exactly 1.02; the later == comparison therefore needs the store to keep
                // the decimal unchanged.
                decimal expectedAmount = new decimal(1.02);
                DataUtilities.SetValue(p1, "Amount", expectedAmount);

                // The list member is set as a typed array whose element type is the related
                // runtime type, holding one element at index 0.
                Array arr = Array.CreateInstance(person1.GetType(), 1);
                arr.SetValue(person1, 0);
                DataUtilities.SetValue(p1, "Customers", arr);

                DynamicORM dynamicOrm = new DynamicORM();
                // Storing the parent record is the step that must also persist the related record
                // held in the Customers array.
                dynamicOrm.Store(p1 as IORMEntity);

                Type dstype2 = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                // The record is fetched by the same uid1 that was assigned to its ID property
                // before Store.
                object fetchedP1 = dynamicOrm.Fetch(dstype2, uid1, false);

                decimal fetchedAmount = (decimal) DataUtilities.GetValue(fetchedP1, "Amount");
                FrameworkUnitTestAssertion.Assert(fetchedAmount == expectedAmount, "The fetched amount value does not match");

                Array fetchedPersons = DataUtilities.GetValue(fetchedP1, "Customers") as Array;
                // Comparing the array types checks that the fetched element type matches the one
                // stored, not just that some array came back.
                FrameworkUnitTestAssertion.Assert(fetchedPersons.GetType() == arr.GetType(), "The fetched Customers type does not match");
                FrameworkUnitTestAssertion.Assert(fetchedPersons.Length == 1, "Customers length does not matched. Should be 1");

                // Element 0 is the only related record; each of its values must equal the one set
                // before storing (22, 2000 and "Glenn").
                int age = (int) DataUtilities.GetValue(fetchedPersons.GetValue(0), "Age");
                FrameworkUnitTestAssertion.Assert(age == expectedAge, "The fetched Age value does not match");

                decimal salary = (decimal) DataUtilities.GetValue(fetchedPersons.GetValue(0), "Salary");
                FrameworkUnitTestAssertion.Assert(salary == expectedSalary, "The fetched Salary value does not match");

                String name = (String) DataUtilities.GetValue(fetchedPersons.GetValue(0), "Name");
                FrameworkUnitTestAssertion.Assert(name == expectedName, "The fetched Name value does not match");
            } finally {
                // Only the definition is removed here and its table is not dropped, which is why
                // the start of the test checks for a leftover table.
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE,testDsName) != null) {
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName);
                }
            }
        }
        #endregion


        #region TestDefinedDataStructureOneToManyRelationshipWithDuplicateName
        /// <summary>
        /// Name clash. An enum is stored under the same namespace and name that a defined structure
        /// then tries to use. Storing the structure must throw a BusinessRuleException whose
        /// message says that the data type already exists.
        /// </summary>
        public void TestDefinedDataStructureOneToManyRelationshipWithDuplicateName() {
            var dataStoredDsName = "UnitTestsDefinedDataStored";
            var testDsName = "TmpTest_DupDefinedDataStructure";

            DefinedDataStructure definedRelatedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStoredDsName) as DefinedDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(definedRelatedDataStructure, " " + testDsName + " Data Structure should not be null");

            DefinedDataStructure definedDataStoredDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDsName) as DefinedDataStructure;
            if (definedDataStoredDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDsName);


            // rare case: the table was left after the previous run
            string connStr = Settings.GetSettings().GetDatabaseConnectionString();
            var tableName = ORMEntityAttribute.GetTableNameFromTypeName(testDsName);
            if (DynamicORM.DatabaseDriver.DoesTableExist(connStr, tableName))
            {
                DynamicORM.DatabaseDriver.DeleteTable(connStr, tableName);
            }

            string tableNameDef = ORMEntityAttribute.GetTableNameFromTypeName(testDsName);
            if (DynamicORM.DatabaseDriver.DoesTableExist(connStr, tableNameDef))
            {
                DynamicORM.DatabaseDriver.DeleteTable(connStr, tableNameDef);
            }

            // An enum left by an earlier run under this name is removed, so that the enum Store
            // below creates it fresh.
            var testEnumDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName) as EnumDataType;
            if (testEnumDs != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName);

            // Create an enum
            EnumDataType enumDs = new EnumDataType() {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName = testDsName,
                DataTypeNameSpace = DataStructureTests.TEST_NAMESPACE,
                Values = new EnumValue[] { 
                    new EnumValue() { ValueName = "value1" },
                    new EnumValue() { ValueName = "value2" },
                    new EnumValue() { ValueName = "value3" }
                }
            };
            // The enum is stored before the defined structure so that the name is already taken
            // when the structure is stored.
            enumDs.Store();

            // The single child is a list member pointing at the related structure; the test is
            // about the name clash, not about the members.
            DefinedDataTypeDataMember newProp = new DefinedDataTypeDataMember(){RelatedToDataType = definedRelatedDataStructure.DataTypeFullName, RelationshipName = "Persons", IsList=true};
            DefinedDataStructure _dataStored = new DefinedDataStructure {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = testDsName,
                DataTypeNameSpace = DataStructureTests.TEST_NAMESPACE,
                StorageOption = StorageOption.DatabaseStored,
                Children = new DefinedDataTypeDataMember[] { newProp }
            };
            try {
                _dataStored.Store();
                // This line is reached only when Store returns without throwing.
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception about existing another data structure with the same name");
            }
            catch (Exception ex) {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // The expected text is built from the structure's full name, namespace included,
                // so both have to appear in the message.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("The data type with the name " + _dataStored.DataTypeFullName + " exists already"), "Should have an error about existing another data structure with the same name");
            }
            finally {
                // The enum is deleted first, then any definition under the shared name is removed,
                // so both kinds of leftover are gone.
                enumDs.Delete();
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDsName);
            }
        }
        #endregion

        #region TestDefinedDataStructureOneToManyRelationshipWithDuplicateMembers
        /// <summary>
        /// Duplicate members. A structure is given two children both named "Persons", a list of the
        /// related structure and a string. Store is expected to finish without throwing, leave the
        /// structure in the INVALID state, and report a validation issue on the second child.
        /// </summary>
        public void TestDefinedDataStructureOneToManyRelationshipWithDuplicateMembers() {
            var testDsName = "TmpTest_DuplicateMembersTestDataStructure";
            var dataStoredDsName = "UnitTestsDefinedDataStored";
            // The whole body, lookups included, is inside try so the finally block always removes
            // any definition stored under the test name.
            try {
                DefinedDataStructure testRelatedDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, dataStoredDsName) as DefinedDataStructure;
                FrameworkUnitTestAssertion.AssertNotNull(testRelatedDs, " " + dataStoredDsName + " Data Structure should not be null");
                DefinedDataStructure dateStored = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName) as DefinedDataStructure;
                if (dateStored != null) {
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName);
                }
                // Each member gets its own GUID in "N" format (32 hex digits, no hyphens), so the
                // two members differ by Id while sharing the name "Persons".
                DefinedDataTypeDataMember newProp = new DefinedDataTypeDataMember(){RelatedToDataType = testRelatedDs.DataTypeFullName, RelationshipName = "Persons", Id = Guid.NewGuid().ToString("N"), IsList = true};
                DefinedDataStructure _dataStored = new DefinedDataStructure {
                    EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                    IsAddMode = true,
                    DataTypeName = testDsName,
                    DataTypeNameSpace = DataStructureTests.TEST_NAMESPACE,
                    Children = new DefinedDataTypeDataMember[] {
                    newProp,
                    new DefinedDataTypeDataMember() { RelationshipName = "Persons", RelatedToDataType = typeof(string).FullName, Id=Guid.NewGuid().ToString("N") }}
                };
                // No StorageOption is set on this definition, unlike the first two tests.
                _dataStored.Store();
                FrameworkUnitTestAssertion.Assert(_dataStored.State == AbstractDataType.INVALID, _dataStored.DataTypeFullName + " Data Structure should have Invalid State");
                // Children.Last() is the string member, the second "Persons", and it is the one
                // expected to carry the "duplicated field name" issue.
                FrameworkUnitTestAssertion.Assert(_dataStored.Children.Last().GetValidationIssues().Any(vi => vi.Reason.Contains("duplicated field name")), "Should have an error about duplicated field name");
            }
            finally {
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName);
            }
        }
        #endregion

        #region TestDefinedDataStructureOneToManyRelationshipIsImported
        /// <summary>
        /// Checks an existing structure without creating anything.
        /// "UnitTestsDefinedDataStoredSuperClass" must have two children, and its generated type
        /// must expose "Persons" as an array of the type generated for
        /// "UnitTestsDefinedDataStored".
        /// </summary>
        public void TestDefinedDataStructureOneToManyRelationshipIsImported() {
            var superClassDsName = "UnitTestsDefinedDataStoredSuperClass";
            var testDsName = "UnitTestsDefinedDataStored";
            DefinedDataStructure testRelatedDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE, testDsName) as DefinedDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(testRelatedDs, testDsName + " Defined Data Structure should not be null");

            // Maps each expected property name to the full name of its element type; the "[]"
            // suffix is added when the property types are compared.
            var expectedProps = new Dictionary<string, string> {
                { "Persons", testRelatedDs.DataTypeFullName},
            };

            DefinedDataStructure _dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), DataStructureTests.TEST_NAMESPACE,superClassDsName) as DefinedDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(_dataStructure, superClassDsName + " data structure is not found");
            FrameworkUnitTestAssertion.Assert(_dataStructure.DataTypeName == superClassDsName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(_dataStructure.DataTypeNameSpace == DataStructureTests.TEST_NAMESPACE, "The data structure has a wrong namespace");
            FrameworkUnitTestAssertion.Assert(_dataStructure.Children.Length == 2, "The data structure has a wrong number of properties");

            Type dstype = TypeUtilities.FindTypeByFullName(_dataStructure.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(dstype != null, "The data type is not available");

            // Type.GetProperties() with no arguments returns the public properties, inherited ones
            // included.
            var props = dstype.GetProperties();

            foreach (KeyValuePair<string, string> expProp in expectedProps) {
                // FirstOrDefault gives null when no property has the name, and the next assertion
                // reports that case.
                PropertyInfo actProp = props.FirstOrDefault( p => p.Name==expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(actProp, "The data type does not have an expected property '{0}'", expProp.Key);
                // A list member has to surface as an array: if the related full name were A.B, the
                // property's type full name must be A.B[].
                FrameworkUnitTestAssertion.Assert(actProp.PropertyType.FullName==expProp.Value + "[]", "The data type has a property '{0}' with a wrong type", expProp.Key);
            }
        }
        #endregion
    }
}
