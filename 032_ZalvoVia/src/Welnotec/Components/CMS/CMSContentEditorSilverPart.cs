/*
 * Declares an empty part type that derives from SilverPart and adds no members or behavior of its
 * own.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.CMS
{
    public class CMSContentEditorSilverPart: SilverPart
    {
    }
}
