/*
 * Declares an empty subclass of SilverPart that adds no members of its own.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.CMS
{
    public class CMSContentEditorSilverPart : SilverPart
    {
    }
}
