using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Tab container shown as a side menu: each page is a menu entry with a header and an icon.
    /// </summary>
    [Writable]
    public class SideMenuContainer : BaseTabContainer<SideMenuPageInformation>
    {
        SideMenuPageInformation[] pages;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Menu Items", new string[] { "Layout" })]
        [LinkArrayEditor()]
        public override SideMenuPageInformation[] Pages
        {
            get
            {
                return pages;
            }

            set
            {
                pages = value;
                OnPropertyChanged(nameof(Pages));
            }
        }
    }
}
