/*
 * Checks the Type extension helpers IsNullable, CanBeNull, IsConvertibleTo and IsInstantiable
 * against fixed lists of framework types and small nested test classes. IsNullable is expected to
 * be true only for Nullable<T> types, while CanBeNull also covers reference types. The
 * convertibility and instantiation cases use an inheritance pair, a string target, and a class
 * whose only constructor takes an argument.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class TypeExtensionsTests : IUnitTest
    {
        public void IsNullable()
        {
            Type[] types =
                {
                    typeof(int?), typeof(DateTime?), typeof(double?), typeof(bool?), typeof(int?)
                };

            Array.ForEach(types, type => FrameworkUnitTestAssertion.Assert(type.IsNullable(), $"{type} is NOT nullable"));
        }

        public void IsNotNullable()
        {
            Type[] types =
                {
                    typeof(string), typeof(List<string>), typeof(Account), typeof(int), typeof(DateTime), typeof(bool),
                    typeof(List<int>),
                    typeof(Type) };

            // String, lists and classes are expected not to be nullable here even though CanBeNull
            // treats them as able to hold null, so the two helpers differ for reference types.
            Array.ForEach(types, type => FrameworkUnitTestAssertion.Assert(type.IsNullable() == false, $"{type} is nullable"));
        }

        public void CanBeNull()
        {
            Type[] types =
                {
                    typeof(int?), typeof(DateTime?), typeof(double?), typeof(string), typeof(List<string>), typeof(Account),
                    typeof(List<int>),
                    typeof(Type), typeof(int?)
                };

            Array.ForEach(types, type => FrameworkUnitTestAssertion.Assert(type.CanBeNull(), $"{type} can NOT be null"));
        }

        public void CanNotBeNull()
        {
            Type[] types =
                {
                    typeof(int), typeof(double), typeof(DateTime), typeof(TimeSpan), typeof(bool)
                };

            // Plain value types, including structs such as DateTime and TimeSpan, are expected to
            // be unable to hold null.
            Array.ForEach(types, type => FrameworkUnitTestAssertion.Assert(type.CanBeNull() == false, $"{type} can be null"));
        }

        public void IsConvertibleTo()
        {
            AssertIsConvertible(typeof(TestClassA), typeof(TestBaseClass), true);
            AssertIsConvertible(typeof(TestClassB), typeof(TestBaseClass), true);
            // The two siblings share a base but neither derives from the other, so no conversion
            // between them is expected.
            AssertIsNotConvertible(typeof(TestClassA), typeof(TestClassB));

            // Any class is expected to be convertible to string, but not the reverse.
            AssertIsConvertible(typeof(TestClassA), typeof(string), true);
            AssertIsNotConvertible(typeof(string), typeof(TestClassA));

            AssertIsNotConvertible(typeof(NoParameterlessConstructorClass), typeof(int));
            AssertIsNotConvertible(typeof(int), typeof(NoParameterlessConstructorClass));

            // Every ordered pair from AllNumericTypes, including each type paired with itself, is
            // expected to be convertible.
            foreach (var fromType in TypeUtilities.AllNumericTypes)
                foreach (Type to in TypeUtilities.AllNumericTypes)
                    AssertIsConvertible(fromType, to, true);
        }

        private void AssertIsNotConvertible(Type fromType, Type toType)
        {
            AssertIsConvertible(fromType, toType, false);
        }

        /// <summary>
        /// The default of true lets callers state only the positive case; AssertIsNotConvertible
        /// passes false.
        /// </summary>
        private void AssertIsConvertible(Type fromType, Type toType, bool isConvertible = true)
        {
            FrameworkUnitTestAssertion.Assert(fromType.IsConvertibleTo(toType) == isConvertible,
                $"Expected the type {fromType} to be {(isConvertible ? "" : "not ")}convertible to {toType}");
        }

        public void IsInstantiable()
        {
            AssertIsInstantiable(typeof(TestClassA), true);
            AssertIsInstantiable(typeof(TestClassB), true);
            // Its only constructor takes an int, so with no parameterless constructor it is
            // expected not to be instantiable.
            AssertIsNotInstantiable(typeof(NoParameterlessConstructorClass));

            foreach (var type in TypeUtilities.AllNumericTypes)
                AssertIsInstantiable(type, true);
        }

        private void AssertIsNotInstantiable(Type type)
        {
            AssertIsInstantiable(type, false);
        }

        private void AssertIsInstantiable(Type type, bool isInstantiable = true)
        {
            FrameworkUnitTestAssertion.Assert(type.IsInstantiable() == isInstantiable,
                $"Expected the type {type} to be {(isInstantiable ? "" : "not ")} instantiable");
        }

        #region Test Classes

        /// <summary>
        /// Shared base for the two sibling classes used in the convertibility checks.
        /// </summary>
        public /*Having abstract access modifier only due to "TestBaseClass is never instantiated" warning*/ abstract class TestBaseClass
        {
        }

        public class TestClassA : TestBaseClass
        {
        }

        public class TestClassB : TestBaseClass
        {
        }

        public class NoParameterlessConstructorClass
        {
#pragma warning disable IDE0060 // Remove unused parameter
            /// <summary>
            /// The int parameter exists only to remove the implicit parameterless constructor; its
            /// value is never used.
            /// </summary>
            public NoParameterlessConstructorClass(int intField)
#pragma warning restore IDE0060 // Remove unused parameter
            {
            }
        }

        #endregion
    }
}
