/*
 * Defines slice chart options: whether text is displayed, how many values a chart takes, and where
 * slice text is placed.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Annotations
{
    public enum TextDisplay
    {
        /// <summary>
        /// No is declared first, so it has the value zero and is the default for an unset field.
        /// </summary>
        No,
        Yes,
    }

    public enum SliceChartType
    {
        Percentage,
        TwoValues,
        ThreeValues,
        MultipleValues,
    }


    public enum SliceTextDisplay
    {
        No,
        OnSlice,
        NextToSlice
    }
}
