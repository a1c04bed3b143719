/*
 * Column separator choices for CSV, including None for no separator.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
    public enum CSVSeparator
    {
        Comma,
        Dot,
        Tab,
        VerticalBar,
        Semicolon,
        Tilde,
        None
    };
}
