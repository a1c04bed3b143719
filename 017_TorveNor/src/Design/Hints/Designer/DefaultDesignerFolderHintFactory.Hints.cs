using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Hints.Designer
{
    /// <summary>
    /// The tips of a designer folder's filter and search areas; tips the user hid are left out.
    /// </summary>
    public partial class DefaultDesignerFolderHintFactory
    {
        public bool ExpectMoreHints => true;

        public AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext)
        {
            List<AbstractHintData> hints = new List<AbstractHintData>
            {
                new DesignerFolderFilterArea() { HintID = "DESIGNER_FOLDER.FILTER", Hint = "Filter the designer folder by element type (flows, rules, forms, reports ...).", HintOrder = 10 },
                new DesignerFolderSearchArea() { HintID = "DESIGNER_FOLDER.SEARCH", Hint = "Search the elements of this project by name.", HintOrder = 20 }
            };
            return hints.Where(h => !HintsSettings.IsHintHidden(h.HintID, null, true)).ToArray();
        }
    }
}
