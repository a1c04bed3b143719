/*
 * Whether and where a summary dimension shows the dimension name: not at all, before or after.
 * Each member carries a Description with spaced words for display, which may differ from how the
 * member itself is spelled.
 */
using System.ComponentModel;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Helpers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Taxonomy;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    public enum SummaryDimensionNameOption
    {
        [Description("None")]
        None,
        [Description("Dimension Name Before")]
        DimensionNameBefore,
        [Description("Dimension Name After")]
        DimensionNameAfter
    }
}
