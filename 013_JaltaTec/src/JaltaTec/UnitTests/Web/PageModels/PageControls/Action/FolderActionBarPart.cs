/*
 * Exposes a folder action bar part as a FolderActionBar built over the part's layout element,
 * keeping the page so the bar can be created when asked for.
 */
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class FolderActionBarPart : BaseSilverPart
    {
        private BasePage basePage;
        public FolderActionBarPart(BasePage basePage, string componentId) : base(basePage, componentId)
        {
            this.basePage = basePage;
        }
        /// <summary>
        /// Creates a new FolderActionBar on each read.
        /// </summary>
        public FolderActionBar ActionBar => new FolderActionBar(this.basePage, this.SilverPartLayoutElement);
    }
}
