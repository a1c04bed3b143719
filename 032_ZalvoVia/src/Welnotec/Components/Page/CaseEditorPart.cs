/*
 * Declares a page part with no instance members; its only member is the static NAME field, set to
 * "Case Editor".
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using Plugin = NorbeTix.UI.Controls.SilverPart;

namespace Welnotec.Components.Page
{
    public class CaseEditorPart : Plugin
    {
        public static string NAME = "Case Editor";
    }
}
