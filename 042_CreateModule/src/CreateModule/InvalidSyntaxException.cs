/*
 * A ToolException subtype, so handlers catching ToolException also catch syntax errors.
 */
namespace CreateModule
{
    class InvalidSyntaxException : ToolException
    {
        public InvalidSyntaxException()
            : base()
        {
        }

        public InvalidSyntaxException(string message)
            : base(message)
        {
        }
    }
}
