/*
 * Enums that configure header and footer work for Excel steps: where to append, how to react to
 * errors, part kind, header or footer, text justification, and what to do with existing ones.
 */
using System;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    public enum AppendHeaderFooterType
    {
        [Description("Append To Beginning")]
        AppendBeginning,
        [Description("Append To End")]
        AppendEnd
    }
    /// <summary>
    /// Same members and Description text as the ErrorHandling enum in the Word namespace, but a
    /// separate type, so the two do not convert implicitly.
    /// </summary>
    public enum ErrorHandling
    {
        [Description("Ignore and Continue (add output message)")]
        IgnoreWithMessage,
        [Description("Ignore and Continue")]
        IgnoreNoMessage,
        [Description("Throw Exception")]
        ThrowException
    }
    public enum ExcelHeaderFooterPartType
    {
        [Description("Text")]
        Text,
        [Description("Image")]
        Image
    }

    public enum ExcelHeaderFooterType
    {
        Header,
        Footer
    }


    public enum ExcelTextJustification
    {
        Left,
        Center,
        Right
    }
    public enum ExistingHeaderFooterHandling
    {
        [Description("Keep Existing")]
        None,
        [Description("Clear All Headers and Footers")]
        ClearAll,
        [Description("Clear Headers")]
        ClearHeaders,
        [Description("Clear Footers")]
        ClearFooters
    }

}
