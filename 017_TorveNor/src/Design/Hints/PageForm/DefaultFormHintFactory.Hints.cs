/*
 * Returns the form designer's three fixed surface tips, minus any the user has hidden.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Hints.PageForm
{
    /// <summary>
    /// The tips of the form designer's surface; tips the user hid are left out.
    /// </summary>
    public partial class DefaultFormHintFactory
    {
        /// <summary>
        /// Constant true; nothing in this class changes it.
        /// </summary>
        public bool ExpectMoreHints => true;

        public AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext)
        {
            // The list is rebuilt on every call, so the hidden settings are read fresh each time.
            List<AbstractHintData> hints = new List<AbstractHintData>
            {
                new PageSurfaceHintData() { HintID = "FORM.SURFACE.ADD", Hint = "Drag controls from the toolbox onto the form.", HintOrder = 10 },
                new PageSurfaceHintData() { HintID = "FORM.SURFACE.DATA", Hint = "Give a control a data name to pass its value to the flow.", HintOrder = 20 },
                new PageSurfaceHintData() { HintID = "FORM.SURFACE.OUTCOME", Hint = "Buttons with an outcome end the form and continue the flow on that path.", HintOrder = 30 }
            };
            // Hidden state is checked per HintID. userContext and applicationContext are not read
            // here, so the result depends only on which tips are hidden.
            return hints.Where(h => !HintsSettings.IsHintHidden(h.HintID, null, true)).ToArray();
        }
    }
}
