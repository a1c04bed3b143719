/*
 * Grid column type marked as a client option provider, adding no members to
 * SilverGridLayoutEntity.
 */
using NorbeTix.UI.Forms;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
    [ClientOptionProvider]
    public sealed class SilverGridColumn : SilverGridLayoutEntity
    {
        public SilverGridColumn()
            : base()
        {
        }
    }
}
