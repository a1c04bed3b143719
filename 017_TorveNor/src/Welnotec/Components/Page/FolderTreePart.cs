/*
 * Declares a page part type that derives from SilverPart and adds no members of its own.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using System.ComponentModel.Design;

namespace Welnotec.Components.Page
{
    public class FolderTreePart : SilverPart
    {
    }
}
