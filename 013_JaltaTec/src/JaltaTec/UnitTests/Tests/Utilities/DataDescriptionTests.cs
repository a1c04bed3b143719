/*
 * Unit tests for DataDescription, covering how CanBeNull and IsList change the CLR type a
 * description matches in CompareToType. They also check how FixDuplicatedNames renames repeated
 * names in an array of descriptions, comparing its output with expected arrays through
 * DataDescriptionAssert.
 */
using Decisions.UnitTests.Tests.Design;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class DataDescriptionTests : IUnitTest
    {        
        /// <summary>
        /// CanBeNull makes the element type nullable and IsList makes it an array; together they
        /// give an array of nullable elements, int?[], not a nullable array.
        /// </summary>
        public void ComparesToType()
        {
            FrameworkUnitTestAssertion.Assert(
                new DataDescription(typeof(int), "dd").CompareToType(typeof(int)),
                "Expects int");

            FrameworkUnitTestAssertion.Assert(
                new DataDescription(typeof(int), "dd"){ CanBeNull=true }.CompareToType(typeof(int?)),
                "Expects int?");

            FrameworkUnitTestAssertion.Assert(
                new DataDescription(typeof(int), "dd"){ IsList=true }.CompareToType(typeof(int[])),
                "Expects int[]");

            FrameworkUnitTestAssertion.Assert(
                new DataDescription(typeof(int), "dd"){ CanBeNull=true, IsList=true }.CompareToType(typeof(int?[])),
                "Expects int?[]");
        }
        
        /// <summary>
        /// The first occurrence of a name keeps it and later repeats get a numeric suffix starting
        /// at 1 in array order, so three entries named a become a, a1 and a2.
        /// </summary>
        public void FixDuplicatedNames()
        {
            DataDescriptionAssert.AssertEqualTo(
                new DataDescription[]{
                    new DataDescription(typeof(string),"a"),
                    new DataDescription(typeof(string),"a"),
                    new DataDescription(typeof(string),"a"),
                }.FixDuplicatedNames(),
                new DataDescription[]{
                    new DataDescription(typeof(string),"a"),
                    new DataDescription(typeof(string),"a1"),
                    new DataDescription(typeof(string),"a2"),
                }
            );
            // Only repeated names change, so b keeps its name. The suffix counts repeats of a
            // itself, so the second a becomes a1 even though it sits third in the array.
            DataDescriptionAssert.AssertEqualTo(
                new DataDescription[]{
                    new DataDescription(typeof(string),"a"),
                    new DataDescription(typeof(string),"b"),
                    new DataDescription(typeof(string),"a"),
                }.FixDuplicatedNames(),
                new DataDescription[]{
                    new DataDescription(typeof(string),"a"),
                    new DataDescription(typeof(string),"b"),
                    new DataDescription(typeof(string),"a1"),
                }
            );
        }
    }
}
