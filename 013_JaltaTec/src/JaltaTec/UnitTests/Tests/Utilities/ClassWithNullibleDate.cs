/*
 * A shape pairing a string with a nullable DateTime that may hold no value.
 */
using System;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ClassWithNullibleDate
    {
        public string NonDate { get; set; }
        public DateTime? DateValue { get; set; }
    }
}
