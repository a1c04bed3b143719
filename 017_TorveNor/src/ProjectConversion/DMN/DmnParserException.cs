/*
 * Exception that SfeelParser throws for an empty expression or a malformed range, optionally
 * wrapping a cause.
 */
using System;

namespace TorveNor.ProjectConversion.DMN
{
    public class DmnParserException : Exception
    {
        public DmnParserException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }
}
