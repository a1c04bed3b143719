/*
 * Base exception for the tool; InvalidSyntaxException and WarningsException both derive from it.
 */
using System;

namespace CreateModule
{
    class ToolException : Exception
    {
        public ToolException()
            : base()
        {
        }

        public ToolException(string message)
            : base(message)
        {
        }
    }
}
