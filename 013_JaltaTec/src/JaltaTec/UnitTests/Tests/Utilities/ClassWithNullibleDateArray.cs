/*
 * A shape pairing a string with an array whose elements are nullable DateTime values.
 */
using System;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ClassWithNullibleDateArray
    {
        public string NonDate { get; set; }
        public DateTime?[] DateValue { get; set; }
    }
}
