/*
 * Tests how ReportRowDataParser.Parse turns null values in name/value pairs into member values. It
 * uses a data structure created for the test. The test first removes any structure with the same
 * namespace and name. It then adds one with nullable and non-nullable Int32 and DateTime members,
 * resolves the runtime type by full name and parses four pairs into an instance. Each member is
 * read back through a data member accessor, and the structure is removed again at the end.
 */
using System;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.Design.Page;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    public class ReportOutputHandlerTests : IUnitTest
    {
        public void FindReportHandlerTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("dorin");
        }

        public void CallReportHandlerTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("dorin");
        }

        public void ReportRowDataParserTest()
        {
            // This name, together with the namespace below, is the key used for the lookup, the
            // removal before the test and the cleanup at the end.
            string structName = "ReportRowDataParserTestSimpleData";

            DefinedDataStructure dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                        UserContextHolder.GetCurrent(),
                        "UnitTests.DataStructuresTesting",
                        structName
                        ) as DefinedDataStructure;
            // Clears a structure left by an earlier run, so AddDataStructure below starts from the
            // definition given here.
            if (dataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                        UserContextHolder.GetCurrent(),
                        "UnitTests.DataStructuresTesting",
                        structName
                        );

            DefinedDataStructure ds = new DefinedDataStructure()
            {
                EntityFolderID = "865d90f6-59e3-11e4-8d5b-002713cdf0f6",
                DataTypeName = structName,
                DataTypeNameSpace = "UnitTests.DataStructuresTesting",
                StorageOption = StorageOption.NotDatabaseStored,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember()
                        {
                            // The four members cover each pairing of Int32 or DateTime with
                            // AllowNull false or true, so the parser's handling of null is checked
                            // for every combination.
                            RelationshipName = "notNullInt",
                            AllowNull = false,
                            RelatedToDataType = typeof(Int32).FullName,
                        },
                    new DefinedDataTypeDataMember()
                        {
                            RelationshipName = "NullInt",
                            AllowNull = true,
                            RelatedToDataType = typeof(Int32).FullName,
                        },
                    new DefinedDataTypeDataMember()
                        {
                            RelationshipName = "notNullDate",
                            AllowNull = false,
                            RelatedToDataType = typeof(DateTime).FullName,
                        },
                    new DefinedDataTypeDataMember()
                        {
                            RelationshipName = "NullDate",
                            AllowNull = true,
                            RelatedToDataType = typeof(DateTime).FullName,
                        },
                }
            };

            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), ds);
            // Reads the structure back to get DataTypeFullName, from which the runtime type is
            // found.
            DefinedDataStructure ds1 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                                                                        UserContextHolder.GetCurrent(),
                                                                        "UnitTests.DataStructuresTesting",
                                                                        structName
                                                                    ) as DefinedDataStructure;

            FrameworkUnitTestAssertion.AssertNotNull(ds1, "The data structure is not found");

            // Held in one variable so the parsed notNullDate can be compared with the exact same
            // value.
            DateTime now = DateTime.Now;

            // notNullInt gets null even though it does not allow null, which tests the fallback to
            // the type's default; only notNullDate carries a value.
            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair("notNullInt", null),
                new DataPair("NullInt", null),
                new DataPair("notNullDate", now),
                new DataPair("NullDate", null),
            };

            Type type = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(ds1.DataTypeFullName, true);

            object newData = ReportRowDataParser.Parse(dataPairs, type);

            DataMemberAccessor accessor1 = DataUtilities.GetDataMemberAccessor(type, "notNullInt");

            // A null for a non-nullable Int32 is expected to come out as 0, its default value.
            FrameworkUnitTestAssertion.Assert(
                accessor1 != null && (Int32)accessor1.GetValue(newData) == 0,
                "value of not nullable member should be " + 0.ToString());


            DataMemberAccessor accessor2 = DataUtilities.GetDataMemberAccessor(type, "NullInt");

            // Casting the boxed value to Int32? gives null when the member holds no value, so
            // HasValue being false shows the null was kept.
            FrameworkUnitTestAssertion.Assert(
                accessor2 != null && !((Int32?)accessor2.GetValue(newData)).HasValue,
                "value of nullable member should be null");

            DataMemberAccessor accessor3 = DataUtilities.GetDataMemberAccessor(type, "notNullDate");

            FrameworkUnitTestAssertion.Assert(
                accessor3 != null && (DateTime)accessor3.GetValue(newData) == now,
                "value of not nullable member should be" + now.ToString());

            DataMemberAccessor accessor4 = DataUtilities.GetDataMemberAccessor(type, "NullDate");

            FrameworkUnitTestAssertion.Assert(
                accessor4 != null && !((DateTime?)accessor4.GetValue(newData)).HasValue,
                "value of nullable member should be null");

            AbstractDataType dataStructure2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                                                                            UserContextHolder.GetCurrent(),
                                                                            "UnitTests.DataStructuresTesting",
                                                                            structName);
            // Removes the structure so the next run and other tests do not see it.
            if (dataStructure2 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(),
                    "UnitTests.DataStructuresTesting",
                    structName);
        }
    }
}
