/*
 * Declares a tile part that adds nothing to AbstractMetroTileSilverPart.
 */
using TorveNor.Design.Properties;
using System.Web;

namespace Welnotec.Components.Page.Tiles
{
    public class TileLabelSilverPart : AbstractMetroTileSilverPart
    {

    }

}
