/*
 * Declares an empty part type that derives from SilverPart and adds no members or behavior of its
 * own.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
    public class AccountInfoSilverPart : SilverPart
    {
    }
}
