/*
 * Returns the page designer's fixed tips, two for the surface and one for adding links, minus any
 * the user has hidden.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Hints.PageForm
{
    /// <summary>
    /// The tips of the page designer's surface; tips the user hid are left out.
    /// </summary>
    public partial class DefaultPageHintFactory
    {
        /// <summary>
        /// Constant true, whatever the user or context.
        /// </summary>
        public bool ExpectMoreHints => true;

        public AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext)
        {
            List<AbstractHintData> hints = new List<AbstractHintData>
            {
                new PageSurfaceHintData() { HintID = "PAGE.SURFACE.ADD", Hint = "Drag page parts from the toolbox onto the page.", HintOrder = 10 },
                new PageSurfaceHintData() { HintID = "PAGE.SURFACE.LAYOUT", Hint = "Drop parts into containers to arrange them in rows and columns.", HintOrder = 20 },
                new AddLinkHintData() { HintID = "PAGE.ADD_LINK", Hint = "Add links to open folders, reports or flows from this page.", HintOrder = 30 }
            };
            // Each HintID is checked against the hidden-tip settings on every call. Neither
            // parameter is consulted, and the list order is kept.
            return hints.Where(h => !HintsSettings.IsHintHidden(h.HintID, null, true)).ToArray();
        }
    }
}
