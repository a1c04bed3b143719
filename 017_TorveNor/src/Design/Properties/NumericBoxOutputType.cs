/*
 * Numeric output type choices; OutputAsDecimal is the zero value.
 */
using System;

namespace TorveNor.Design.Properties
{
    public enum NumericBoxOutputType
    {
        OutputAsDecimal,
        OutputAsDouble,
        OutputAsInt
    }
}
