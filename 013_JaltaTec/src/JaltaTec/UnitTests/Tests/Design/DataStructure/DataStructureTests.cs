/*
 * Tests how data structures are defined, registered and stored, using a live database and the
 * types built at runtime. Each database test first removes any structure and table left under its
 * name in the test namespace. It then builds a DefinedDataStructure, and sometimes an
 * EnumDataType, in memory and registers it. Finally it checks the result and removes the structure
 * and table again. The constants below are shared by all tests, so each test adds its own suffix
 * to the name prefix to keep its type and table apart from the others. Two tests need no database:
 * one checks which type names count as simple, and one checks how short type aliases are
 * rewritten.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        /// <summary>
        /// Folder under which every test structure and enum is filed, passed as EntityFolderID in
        /// each definition below.
        /// </summary>
        public const string UNITTESTS_DATASTRUCTURES_FOLDER_ID = "865d90f6-59e3-11e4-8d5b-002713cdf0f6";
        /// <summary>
        /// Namespace shared by every test type; lookups and removals here always identify a
        /// structure by this namespace plus its name.
        /// </summary>
        public const string TEST_NAMESPACE = "UnitTests.DataStructuresTesting";
        /// <summary>
        /// Each test appends its own suffix, e.g. "TmpTest_" + "DDToConvert" gives
        /// "TmpTest_DDToConvert", so tests sharing the namespace never reuse a name or table.
        /// </summary>
        private const string TEST_DATATYPE_PREFIX_NAME = "TmpTest_";

        /// <summary>
        /// IsSimpleType takes a full type name string such as "System.Int32", not a Type. The
        /// positive cases cover built-in value types, string, DateTime, Guid, TimeSpan and an enum;
        /// the last assertion covers a class.
        /// </summary>
        public void TestIsSimpleType()
        {
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(bool).FullName), "Boolean is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(byte).FullName), "Byte is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(char).FullName), "Char is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(DateTime).FullName), "DateTime is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(double).FullName), "Double is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(Guid).FullName), "Guid is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(short).FullName), "Int 16 is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(int).FullName), "Int 32 is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(long).FullName), "Int 64 is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(sbyte).FullName), "SByte is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(float).FullName), "DateTime is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(string).FullName), "String is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(TimeSpan).FullName), "TimeSpan is not being considered as a Simple Type");
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(ulong).FullName), "UInt64 is not being considered as a Simple Type");
            // Uses an enum type from the test framework to show that enums count as simple, not
            // only built-in types.
            FrameworkUnitTestAssertion.Assert(DefinedDataStructure.IsSimpleType(typeof(UnitTestBehavior).FullName), "Enum is not being considered as a Simple Type");
            // Negative case: Account is a class, so its full name must not be classed as simple.
            FrameworkUnitTestAssertion.Assert(!DefinedDataStructure.IsSimpleType(typeof(Account).FullName), "Account is being considered as a Simple Type");
        }

        /// <summary>
        /// Stores an instance while the list member Amounts is written with the binary serializer.
        /// It then turns that setting off, saves the structure and reads the same row back through
        /// the type resolved after the save. This checks that the two decimals survive the change
        /// of storage format.
        /// </summary>
        public void TestBinaryToDataPairConverterConversion()
        {
            string dataTypeName = TEST_DATATYPE_PREFIX_NAME + "DDToConvert";

            // The lookup gives null when nothing is registered under this name; the "as" cast also
            // gives null if something of another kind is registered there.
            DefinedDataStructure currDDbyName = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as DefinedDataStructure;

            // Removes a structure left by an earlier run so that AddDataStructure below does not
            // find the name already taken.
            if (currDDbyName != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            // The table name is derived from the type name alone, so a table left behind by an
            // earlier run is dropped here before the structure is recreated.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            // Keeps the derived table name for the final teardown at the end of the test.
            String tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName);

            // Ensure no similar table exists in DB
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // IsAddMode marks the definition as new. StorageOption.DatabaseStored asks for a
            // database table, which the Store and Fetch calls below rely on.
            DefinedDataStructure dataType = new DefinedDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataTypeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                StorageOption = StorageOption.DatabaseStored,
                Children = new DefinedDataTypeDataMember[]{
                        new DefinedDataTypeDataMember
                        {
                            // A single member: a list of decimal named Amounts. It starts with
                            // UseBinarySerializerForNonORM set, so the first stored row holds the
                            // binary form.
                            RelatedToDataType = typeof(decimal).FullName,
                            Id = Guid.NewGuid().ToString("N"),
                            RelationshipName = "Amounts",
                            UseBinarySerializerForNonORM = true,
                            IsList=true
                        }
                }
            };

            // Add data structure
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataType);

            // Fetch the data type
            currDDbyName = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as DefinedDataStructure;
            // After AddDataStructure, a lookup by namespace and name must return the new structure
            // with the same name and namespace.
            FrameworkUnitTestAssertion.AssertNotNull(currDDbyName, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(currDDbyName.DataTypeName == dataTypeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(currDDbyName.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");

            // Fetch the data structure C# type
            Type typeBeforeSave = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);
            // DataTypeFullName combines namespace and name. A type with that full name must be
            // resolvable, since the next step creates an instance from it.
            FrameworkUnitTestAssertion.AssertNotNull(typeBeforeSave, "The data structure Type is not found");

            // Create the new instance
            object o = Activator.CreateInstance(typeBeforeSave);

            // Save new instance
            string idguid = Guid.NewGuid().ToString();
            // The type exists only at runtime, so its properties are reached through reflection by
            // name and bound to public instance members.
            System.Reflection.PropertyInfo propertyInfo;
            // ID is set to a fresh Guid string. The same string is the key used later to fetch the
            // row back.
            propertyInfo = o.GetType().GetProperty("ID", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            propertyInfo.SetValue(o, idguid);

            // Built from double literals, so the values are 10.1 and 22.9. The assertions below
            // compare the first one.
            decimal[] amounts = new decimal[]
            {
                new decimal(10.100),
                new decimal(22.900)
            };

            // The test sets the list member as a decimal[] and later reads it back as one.
            propertyInfo = o.GetType().GetProperty("Amounts", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            propertyInfo.SetValue(o, amounts);

            DynamicORM storer = new DynamicORM();
            // This write happens while the member is still marked binary, so the row holds Amounts
            // in the binary form.
            storer.Store(o as IORMEntity);

            // Change the data type to make the data member for Amounts non-binary
            DefinedDataStructure lastDDbyName = DataStructureService.GetDataStructureByName(dataType.DataTypeFullName) as DefinedDataStructure;

            // First throws if no member named Amounts exists. The member is changed in place and
            // then put into a fresh one-element Children array.
            DefinedDataTypeDataMember dm = lastDDbyName.Children.First(p => p.RelationshipName == "Amounts");
            // Switching the member off the binary serializer is the change whose effect on data
            // already stored this test checks.
            dm.UseBinarySerializerForNonORM = false;
            lastDDbyName.Children = new DefinedDataTypeDataMember[]
            {
                dm
            };

            // Save the data type
            DataStructureService.Instance.SaveDataStructure(UserContextHolder.GetCurrent(), lastDDbyName);

            // Refetch the instance as the new type is fetched
            Type typeAfterSave = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);

            // Fetches by the same idguid using the type resolved after the save. The row was
            // written under the binary setting, so the values must still come back correctly after
            // the switch.
            object oafterSave = storer.Fetch(typeAfterSave, idguid, false, false);

            propertyInfo = oafterSave.GetType().GetProperty("Amounts", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

            // The "as" cast gives null if the property is not a decimal[], and the Length check
            // below would then throw.
            decimal[] amountsAfterSave = propertyInfo.GetValue(oafterSave) as decimal[];

            // Expects both values back: a length of 2, and the first element equal to 10.1.
            FrameworkUnitTestAssertion.Assert(amountsAfterSave.Length == 2, "The fetched amounts have incorrect value");
            FrameworkUnitTestAssertion.Assert(amountsAfterSave[0] == amounts[0], "The fetched amount value does not match");

            // Delete data structure
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            // Delete table
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Needs no database. Assigning a C# alias to RelatedToDataType is expected to read back as
        /// the full CLR name: "string" becomes "System.String", "int" "System.Int32", "short"
        /// "System.Int16" and "bool" "System.Boolean".
        /// </summary>
        public void TestPrimitives()
        {
            DefinedDataTypeDataMember member = new DefinedDataTypeDataMember();

            member.RelatedToDataType = "string";
            // The expected value is written as a literal here; the later checks use
            // typeof(...).FullName, which gives the same kind of full name.
            FrameworkUnitTestAssertion.Assert(member.RelatedToDataType == "System.String", "Should have changed to System.String");
            member.RelatedToDataType = "int";
            FrameworkUnitTestAssertion.Assert(member.RelatedToDataType == typeof(int).FullName, "Should have changed to System.Int32");
            member.RelatedToDataType = "short";
            FrameworkUnitTestAssertion.Assert(member.RelatedToDataType == typeof(short).FullName, "Should have changed to System.Int64");
            member.RelatedToDataType = "bool";
            FrameworkUnitTestAssertion.Assert(member.RelatedToDataType == typeof(bool).FullName, "Should have changed to System.Boolean");
        }

        /// <summary>
        /// Simplest round trip: a structure with a string and an int member and no StorageOption
        /// set. It is added, looked up, checked for name, namespace and member count, then removed.
        /// </summary>
        public void TestDefinedDataStructurePass()
        {
            string dataTypeName = TEST_DATATYPE_PREFIX_NAME + "DefinedData";

            DefinedDataStructure currDDbyName = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as DefinedDataStructure;
            if (currDDbyName != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            String tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName);

            // Ensure no similar table exists in DB
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            DefinedDataStructure dataType = new DefinedDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataTypeName,
                DataTypeNameSpace = TEST_NAMESPACE,

                Children = new DefinedDataTypeDataMember[]{
                        new DefinedDataTypeDataMember{
                            // The members differ only in RelationshipName and RelatedToDataType;
                            // no Id or list flag is set here.
                            RelationshipName= "text1",
                            RelatedToDataType= typeof(string).FullName
                        },
                        new DefinedDataTypeDataMember
                        {
                            RelationshipName="number1",
                            RelatedToDataType = typeof(int).FullName
                        }
                }
            };

            // Add data structure
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataType);

            // Fetch the data type
            currDDbyName = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as DefinedDataStructure;

            FrameworkUnitTestAssertion.AssertNotNull(currDDbyName, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(currDDbyName.DataTypeName == dataTypeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(currDDbyName.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two members were defined, so a Children length of 2 shows that both were stored and
            // returned by the lookup.
            FrameworkUnitTestAssertion.Assert(currDDbyName.Children.Length == 2, "The data structure has a wrong number of properties");

            // Delete data structure
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            // Delete table
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            // Delete table
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Registers an enum under a namespace and name, then stores a data structure under the
        /// same pair. That Store must fail with a BusinessRuleException whose message names the
        /// type's full name.
        /// </summary>
        public void TestDefinedDataStructureDuplicateNameAndNamespace()
        {
            string dataTypeName = TEST_DATATYPE_PREFIX_NAME + "DupDefinedData";

            DefinedDataStructure currDDbyName = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as DefinedDataStructure;
            // Because of the "as DefinedDataStructure" cast, this cleanup only runs for a leftover
            // structure. A leftover enum under the same name is handled further down.
            if (currDDbyName != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            String tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName);

            // Ensure no similar table exists in DB
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // first create an enum with the same name
            EnumDataType currEDbyName = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as EnumDataType;
            // A second lookup, cast as EnumDataType, catches an enum left by an earlier run that
            // the cleanup above skipped.
            if (currEDbyName != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);
            // The enum carries three values with only names set. It exists only to occupy the
            // namespace and name pair.
            currEDbyName = new EnumDataType
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName = dataTypeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new EnumValue[]
                {
                    new EnumValue
                    {
                        ValueName="value1",

                    },
                    new EnumValue
                    {
                        ValueName="value2",

                    },
                    new EnumValue
                    {
                        ValueName="value3",

                    }
                }
            };

            // Store is called on the enum itself, not through DataStructureService. After this the
            // name is taken when the structure below is stored.
            currEDbyName.Store();

            // now create a data structure wiith the same name and namespace
            DefinedDataStructure dataType = new DefinedDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataTypeName,
                DataTypeNameSpace = TEST_NAMESPACE,

                Children = new DefinedDataTypeDataMember[]{
                        new DefinedDataTypeDataMember{
                            RelationshipName= "text2",
                            RelatedToDataType= typeof(string).FullName
                        },
                        new DefinedDataTypeDataMember
                        {
                            RelationshipName="number2",
                            RelatedToDataType = typeof(int).FullName
                        }
                }
            };

            // Add data structure
            try
            {
                // AssertAlways runs only if Store returns normally, which would mean the duplicate
                // name was accepted.
                dataType.Store();
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                // The exception must be of the business-rule type, not some other failure thrown
                // by Store.
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // The message must include the clashing full name, namespace plus name, inside the
                // fixed "exists already" wording.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("The data type with the name " + dataType.DataTypeFullName + " exists already"), "Should have an error about existing another data structure with the same name");
            }
            // get rid of enum
            currEDbyName.Delete();

            // Delete data structure
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            // Delete table
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            // Delete table
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }
    }
}
