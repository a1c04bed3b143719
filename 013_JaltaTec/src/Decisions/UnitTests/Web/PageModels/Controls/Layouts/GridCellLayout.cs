/*
 * Holds the sizing values for one grid cell: maximum, minimum and requested size, and resize type.
 */
namespace Decisions.UnitTests.Web.PageModels.Controls.Layouts
{
    public class GridCellLayout
    {
        public int MaxSize { get; set; }
        public int MinSize { get; set; }
        public int RequestedSize { get; set; }
        public ResizeType ResizeType { get; set; }
    }
}
