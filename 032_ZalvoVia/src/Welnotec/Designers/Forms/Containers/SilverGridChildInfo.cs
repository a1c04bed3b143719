/*
 * Records where a child sits in a SilverGrid: its zero-based start column and row, and how many
 * columns and rows it spans.
 */
namespace Welnotec.Designers.Forms.Containers
{
    public sealed class SilverGridChildInfo : SilverContainerChildInfo
    {
        public int Column { get; set; }
        public int ColumnSpan { get; set; }
        public int Row { get; set; }
        public int RowSpan { get; set; }

        public SilverGridChildInfo(object child, int column, int columnSpan, int row, int rowSpan)
            : base(child)
        {
            Column = column;
            ColumnSpan = columnSpan;
            Row = row;
            RowSpan = rowSpan;
        }

        /// <summary>
        /// Returns a copy with the same placement but a null Child, so only coordinates reach the
        /// client.
        /// </summary>
        public override SilverContainerChildInfo ToClientData()
        {
            return new SilverGridChildInfo(Child, Column, ColumnSpan, Row, RowSpan)
            {
                Child = null
            };
        }
    }
}
