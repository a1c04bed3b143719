/*
 * Grid row type marked as a client option provider, adding no members to SilverGridLayoutEntity.
 */
using NorbeTix.UI.Forms;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
    [ClientOptionProvider]
    public sealed class SilverGridRow : SilverGridLayoutEntity
    {
        public SilverGridRow()
            : base() { }
    }
}
