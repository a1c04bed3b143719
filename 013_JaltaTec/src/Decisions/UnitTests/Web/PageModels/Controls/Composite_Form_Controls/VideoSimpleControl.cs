/*
 * Video control page model that creates its CommonVideoControl on first access to Video, from the
 * layout element and componentId, and reuses it after that.
 */
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class VideoSimpleControl : BaseCompositeControl
    {
        protected override string LabelClassSelector => "dp-form-composite-control__label";
        CommonVideoControl videoControl = null;
        public VideoSimpleControl(BasePage page, string id) : base(page, id)
        {
        }
        public CommonVideoControl Video
        {
            get
            {
                // Created on demand, so ControlLayoutElement is read only when Video is first
                // used.
                if (videoControl == null) videoControl = new CommonVideoControl(this, ControlLayoutElement, componentId);
                return videoControl;
            }
        }
    }
}
