/*
 * Extends tab page information with an icon image that is marked both for writing and as a client
 * option, raising PropertyChanged for Icon only when a different value is assigned.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using Welnotec.Components;
using System.Drawing;

namespace Welnotec.Designers.Forms.Containers
{
    [Writable()]
    public class SideMenuPageInformation : TabPageInformation
    {
        private ImageInfo icon;

        [WritableValue]
        [ClientOption]
		public ImageInfo Icon
		{
			get { return this.icon; }

			set
			{
				if (this.icon == value)
					return;

				this.icon = value;

				OnPropertyChanged(nameof(Icon));
			}
		}
    }
}
