/*
 * Options for joining text: the separator, how a key is generated (a Guid or a number of three to
 * eight digits) and which line ending to use.
 */
using System;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum JoinSeparator
    {
        [Description("Line Break")]
        LineBreak,
        Tab
    }

    public enum KeyGenerationStrategy
    {
        Guid,

        ThreeDigitNumber,

        FourDigitNumber,

        FiveDigitNumber,

        SixDigitNumber,

        SevenDigitNumber,

        EightDigitNumber
    }

    public enum LineFeedType
    {
        CarriageReturn,
        LineFeed,
        CarrageReturnLineFeed
    }
}
