/*
 * A page part that overrides the size getters so that a part with no requested height or width
 * gets 800 for each.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor;

namespace Welnotec.Components.Page
{
    public class SpecRunnerPart : SilverPart
    {
        public override double RequestedHeight
        {
            get
            {
                // NaN marks an unset height. The first read stores 800 through the base setter, so
                // later reads return that stored value. A height already set elsewhere is left as
                // it is.
                if (double.IsNaN(base.RequestedHeight))
                {
                    base.RequestedHeight = 800;
                }
                return base.RequestedHeight;
            }
        }

        public override double RequestedWidth
        {
            get
            {
                // Works the same way as the height: NaN is replaced with 800 once, and any real
                // width is kept.
                if (double.IsNaN(base.RequestedWidth))
                {
                    base.RequestedWidth = 800;
                }
                return base.RequestedWidth;
            }
        } // RequestedWidth

    }//SpecRunnerPart
}
