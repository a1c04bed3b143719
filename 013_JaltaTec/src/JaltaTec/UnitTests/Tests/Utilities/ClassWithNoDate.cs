/*
 * A shape with a single string member and no date at all.
 */
namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ClassWithNoDate
    {
        public string NonDate { get; set; }
    }
}
