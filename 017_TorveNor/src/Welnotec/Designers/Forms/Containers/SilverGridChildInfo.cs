/*
 * Grid child entry whose client form copies the column, row and both spans but sets Child to null,
 * so only the placement reaches the client.
 */
using NorbeTix.UI.Forms;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
    [ClientOptionProvider]
    public sealed class SilverGridChildInfo : GridChildInfo
    {
        public SilverGridChildInfo(object child, int column, int columnSpan, int row, int rowSpan) : base(child, column, columnSpan, row, rowSpan)
        {
        }

        public override SilverContainerChildInfo ToClientData()
        {
            return new SilverGridChildInfo(this.Child, this.Column, this.ColumnSpan, this.Row, this.RowSpan)
            {
                Child = null
            };
        }
    }
}
