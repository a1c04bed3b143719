/*
 * A shape pairing a string with an array of non-nullable DateTime values.
 */
using System;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ClassWithDateArray
    {
        public string NonDate { get; set; }
        public DateTime[] DateValue { get; set; }
    }
}
