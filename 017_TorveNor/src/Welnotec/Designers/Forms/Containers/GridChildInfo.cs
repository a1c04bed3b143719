/*
 * Holds where a child sits in a grid: its starting column and row and how many columns and rows it
 * spans, each exposed as a client option, next to the child object kept by the base class.
 */
using NorbeTix.UI.Forms;
using Newtonsoft.Json;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
    [ClientOptionProvider]
    public abstract class GridChildInfo : SilverContainerChildInfo
    {
        [ClientOption]
        public int Column { get; set; }
        [ClientOption]
        public int ColumnSpan { get; set; }
        [ClientOption]
        public int Row { get; set; }
        [ClientOption]
        public int RowSpan { get; set; }

        public GridChildInfo(object child, int column, int columnSpan, int row, int rowSpan) : base(child)
        {
            Column = column;
            ColumnSpan = columnSpan;
            Row = row;
            RowSpan = rowSpan;
        }
    }
}
