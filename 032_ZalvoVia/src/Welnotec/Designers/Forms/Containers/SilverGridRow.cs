/*
 * Row definition of a grid, adding nothing to SilverGridLayoutEntity.
 */
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Containers.Internals;

namespace Welnotec.Designers.Forms.Containers
{
    public sealed class SilverGridRow : SilverGridLayoutEntity
    {

    }
}
