/*
 * Container shapes holding an array of date-carrying objects, in a plain-date variant and a
 * nullable-date variant.
 */
namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ClassWithArrayOfDateContainingObjects
    {
        public ClassWithDate[] ArrayOfDateBasedObjects { get; set; }
    }
    public class ClassWithArrayOfNullibleDateContainingObjects
    {
        public ClassWithNullibleDate[] ArrayOfDateBasedObjects { get; set; }
    }
}
