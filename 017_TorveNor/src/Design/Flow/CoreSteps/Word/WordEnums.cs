/*
 * Word step options: error handling with Description text, matching the Excel enum of the same
 * name, and replacement by bookmark or token.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
    public enum ErrorHandling
    {
        [Description("Ignore and Continue (add output message)")]
        IgnoreWithMessage,
        [Description("Ignore and Continue")]
        IgnoreNoMessage,
        [Description("Throw Exception")]
        ThrowException
    }

    public enum WordReplaceMode
    {
        Bookmark,
        Token
    }
}
