/*
 * Unit tests that pin down what DataUtilities.CreateInstance returns for a QuameVex wrapping a CLR
 * type or for a DecisionsDefinedType registered from DataDescription arrays. The second argument
 * chooses between a single value and an array. Each test builds its input, calls CreateInstance
 * and checks the value, the runtime type or each field's OutputValue through
 * FrameworkUnitTestAssertion. TestClass and TestStruct at the end serve as sample reference and
 * value types.
 */
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class CreateInstanceTests : IUnitTest
    {
        /// <summary>
        /// In direct calls, value types are expected as their zero value, string as string.Empty
        /// rather than null, and TestClass as a real instance; the struct and class checks compare
        /// only the runtime type.
        /// </summary>
        public void CreateInstance()
        {
            object result = DataUtilities.CreateInstance(new QuameVex(typeof(int)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, 0);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(double)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, 0d);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(string)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, string.Empty);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(bool)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, false);

            // The expected DateTime is tick zero marked as UTC.
            result = DataUtilities.CreateInstance(new QuameVex(typeof(DateTime)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, new DateTime(0, DateTimeKind.Utc));

            result = DataUtilities.CreateInstance(new QuameVex(typeof(TestEnum)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, TestEnum.First);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(TestStruct)), false);
            FrameworkUnitTestAssertion.AssertEqual(result.GetType(), typeof(TestStruct));

            result = DataUtilities.CreateInstance(new QuameVex(typeof(TestClass)), false);
            FrameworkUnitTestAssertion.AssertEqual(result.GetType(), typeof(TestClass));
        }

        /// <summary>
        /// Every Nullable&lt;T&gt; case, the nullable enum included, is expected to yield null
        /// rather than a boxed default of the underlying type.
        /// </summary>
        public void CreateInstance_NullableTypes()
        {
            object result = DataUtilities.CreateInstance(new QuameVex(typeof(int?)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, null);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(double?)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, null);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(bool?)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, null);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(DateTime?)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, null);

            result = DataUtilities.CreateInstance(new QuameVex(typeof(TestEnum?)), false);
            FrameworkUnitTestAssertion.AssertEqual(result, null);
        }

        /// <summary>
        /// Fields of a registered type default differently from direct calls: string, TestClass and
        /// int[] fields are expected to be null, while value-type fields still get their zero value
        /// and the struct field a default TestStruct.
        /// </summary>
        public void CreateInstance_DecisionsDefinedType()
        {
            DataDescription[] dataDescs =
            {
                new DataDescription(new QuameVex(typeof(int)), "intField"),
                new DataDescription(new QuameVex(typeof(double)), "doubleField"),
                new DataDescription(new QuameVex(typeof(string)), "stringField"),
                new DataDescription(new QuameVex(typeof(bool)), "boolField"),
                new DataDescription(new QuameVex(typeof(DateTime)), "dateTimeField"),
                new DataDescription(new QuameVex(typeof(TestEnum)), "enumField"),
                new DataDescription(new QuameVex(typeof(TestStruct)), "structField"),
                new DataDescription(new QuameVex(typeof(TestClass)), "classField"),
                new DataDescription(new QuameVex(typeof(int[])), "arrayField"),
                new DataDescription(typeof(int), "arrayField2", true)
            };
            // CreateInstance is given the type produced by registering the descriptions, and the
            // result is expected to be a DynamicObject with one entry in Data per description.
            DecisionsDefinedType type = SelveNo.RegisterTempType(dataDescs);
            object result = DataUtilities.CreateInstance(type, false);
            FrameworkUnitTestAssertion.AssertEqual(result.GetType(), typeof(DynamicObject));
            // Fields are read by position, so these checks rely on Data keeping the order of
            // dataDescs. Index 2 is the string field, 6 the struct and 8 and 9 the array fields;
            // the last was declared through the type-and-flag constructor instead of a QuameVex.
            var fields = (result as DynamicObject).Data;
            FrameworkUnitTestAssertion.AssertEqual(fields[0].OutputValue, 0);
            FrameworkUnitTestAssertion.AssertEqual(fields[1].OutputValue, 0d);
            FrameworkUnitTestAssertion.AssertEqual(fields[2].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[3].OutputValue, false);
            FrameworkUnitTestAssertion.AssertEqual(fields[4].OutputValue, new DateTime(0, DateTimeKind.Utc));
            FrameworkUnitTestAssertion.AssertEqual(fields[5].OutputValue, TestEnum.First);
            FrameworkUnitTestAssertion.AssertEqual(fields[6].OutputValue, new TestStruct());
            FrameworkUnitTestAssertion.AssertEqual(fields[7].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[8].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[9].OutputValue, null);
        }
        
        /// <summary>
        /// With every field a nullable value type, TestStruct? included, each OutputValue is
        /// expected to be null, matching the direct calls in CreateInstance_NullableTypes.
        /// </summary>
        public void CreateInstance_DecisionsDefinedTypeWithNullableFields()
        {
            DataDescription[] dataDescs =
            {
                new DataDescription(new QuameVex(typeof(int?)), "intField"),
                new DataDescription(new QuameVex(typeof(double?)), "doubleField"),
                new DataDescription(new QuameVex(typeof(bool?)), "boolField"),
                new DataDescription(new QuameVex(typeof(DateTime?)), "dateTimeField"),
                new DataDescription(new QuameVex(typeof(TestEnum?)), "enumField"),
                new DataDescription(new QuameVex(typeof(TestStruct?)), "testStruct")
            };
            DecisionsDefinedType type = SelveNo.RegisterTempType(dataDescs);
            object result = DataUtilities.CreateInstance(type, false);
            FrameworkUnitTestAssertion.AssertEqual(result.GetType(), typeof(DynamicObject));
            var fields = (result as DynamicObject).Data;
            FrameworkUnitTestAssertion.AssertEqual(fields[0].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[1].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[2].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[3].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[4].OutputValue, null);
            FrameworkUnitTestAssertion.AssertEqual(fields[5].OutputValue, null);

        }

        /// <summary>
        /// Passing true makes the result an array of the element type: TestClass[] for a CLR class
        /// and DynamicObject[] for a registered type.
        /// </summary>
        public void CreateInstance_Array()
        {
            object result = DataUtilities.CreateInstance(new QuameVex(typeof(TestClass)), true);
            FrameworkUnitTestAssertion.AssertEqual(result.GetType(), typeof(TestClass).MakeArrayType());

            DataDescription[] dataDescs = new []
            {
                new DataDescription(new QuameVex(typeof(int)), "intField"),
            };
            DecisionsDefinedType type = SelveNo.RegisterTempType(dataDescs);
            result = DataUtilities.CreateInstance(type, true);
            FrameworkUnitTestAssertion.AssertEqual(result.GetType(), typeof(DynamicObject).MakeArrayType());
        }
    }

    /// <summary>
    /// Created directly, this class is expected as a fresh instance, but as a field of a registered
    /// type it is expected to stay null.
    /// </summary>
    public class TestClass
    {
        public int IntField { get; set; }
        public string StringField { get; set; }
        public DateTime DateTimeField { get; set; }
    }

    /// <summary>
    /// As a field, its value is expected to equal new TestStruct(), meaning every member is at its
    /// default.
    /// </summary>
    public struct TestStruct
    {
        public int IntField { get; set; }
        public string StringField { get; set; }
        public DateTime DateTimeField { get; set; }
    }
}
