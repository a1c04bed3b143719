/*
 * A ToolException subtype that has only a parameterless constructor, so it carries no message.
 */
namespace CreateModule
{
    class WarningsException : ToolException
    {
        public WarningsException()
            : base()
        {
        }
    }
}
