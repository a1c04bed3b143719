/*
 * Holds one test input: the editor label, the value to enter, and the type that picks its editor.
 */
using System;

namespace JaltaTec.UnitTests.Web.Designers
{
    public class UnitTestInputData
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public Type Type { get; set; }

    }
}
