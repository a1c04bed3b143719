/*
 * Page-model part, identified by a page and component id, that exposes a HorizontalFolderTimeline
 * built from its layout element.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Folders
{
    public class HorizontalFolderTimelinePart : BaseSilverPart
    {
        public HorizontalFolderTimelinePart(BasePage page, string componentId) : base(page, componentId)
        { 
        }

        /// <summary>
        /// Each read builds a new HorizontalFolderTimeline, so callers holding one keep an instance
        /// separate from later reads.
        /// </summary>
        public HorizontalFolderTimeline HorizontalTimeline => new HorizontalFolderTimeline(this, SilverPartLayoutElement);
    }
}
