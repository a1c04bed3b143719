using System;

namespace Welnotec.Components
{
    /// <summary>
    /// Where a component is offered: as a page part, in the designer toolbox, in the report viewer.
    /// </summary>
    [Flags]
    public enum ComponentVisibilityType
    {
        Part = 1,
        Designer = 2,
        ReportViewer = 4
    }
}
