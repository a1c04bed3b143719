/*
 * Assertion helpers that check the kind and content of input mappings in tests. Each value check
 * first calls AssertMappingType, which requires a non-null mapping of exactly the given runtime
 * type, and then casts and compares. A SelectValueInputMapping is compared by DataPath, and a
 * ConstantInputMapping by Value or by a field read from Value. The by-name helpers search a
 * sequence on InputDataName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests
{
    internal static class MappingAssert
    {
        internal static void AssertMappingType<T>(IInputMapping mapping) where T : IInputMapping
        {
            AssertMappingType(mapping, typeof(T));
        }
        internal static void AssertMappingType(IInputMapping mapping, Type mappingType)
        {
            FrameworkUnitTestAssertion.AssertNotNull(mapping, "Expected " + mappingType.Name + " but got null");
            // This is exact type equality, so a subclass of mappingType fails. The not-null check
            // above runs first, so GetType is never called on null.
            FrameworkUnitTestAssertion.Assert(mapping.GetType() == mappingType,"Expected " + mappingType.Name + " but got " + mapping.GetType().Name);
        }
        
        internal static void AssertSelectValueMappingPath(IInputMapping mapping, string path) {
            AssertMappingType<SelectValueInputMapping>(mapping);
            FrameworkUnitTestAssertion.AssertEqual(((SelectValueInputMapping) mapping).DataPath, path);
        }
        
        internal static void AssertSelectValueMappingByName(IEnumerable<IInputMapping> mappings, string name, string path) {

            // Takes the first match. If no mapping has that name, null goes on and fails the
            // not-null check with "Expected SelectValueInputMapping but got null".
            IInputMapping mapping = mappings.FirstOrDefault((IInputMapping item) => item.InputDataName == name);
            AssertSelectValueMappingPath(mapping, path);
        }
        
        internal static void AssertMappingIsMissing(IEnumerable<IInputMapping> mappings, string name)
        {
            // All is true on an empty sequence, so an empty collection passes for any name.
            FrameworkUnitTestAssertion.Assert(mappings.All((IInputMapping item) => item.InputDataName != name),
                "Mapping with name " + name + " should not exist");

        }
        internal static void AssertConstantMappingValue<T>(IInputMapping mapping, T value)
        {

            AssertMappingType<ConstantInputMapping>(mapping);
            FrameworkUnitTestAssertion.AssertEqual(((ConstantInputMapping) mapping).Value, value);
        }
        
        internal static void AssertConstantMappingValueField<TValue, TFieldValue>(IInputMapping mapping, Func<TValue, TFieldValue> fieldGetter, TFieldValue expectedValue) 
        {
            AssertMappingType<ConstantInputMapping>(mapping);
            // If Value is not a TValue, this cast throws InvalidCastException before fieldGetter
            // or any comparison runs.
            TValue value = (TValue) ((ConstantInputMapping) mapping).Value;
            TFieldValue actualValue = fieldGetter(value);
            FrameworkUnitTestAssertion.AssertEqual(actualValue, expectedValue);
        }
    }
}
