/*
 * Declares a page part with no members of its own; all of its behavior comes from the SilverPart
 * base class.
 */
using System.Web.UI;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Page;
using Plugin = NorbeTix.UI.Controls.SilverPart;

namespace Welnotec.Components.Page
{
    public class AppStorePart : Plugin
    {

    }
}
