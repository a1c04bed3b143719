/*
 * Adds two plain string settings, LargeText and SmallText, to what TileSquareImage already
 * carries; the setters store any value, null or empty included, with no checks or change
 * notification.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;
namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[DataContract]
	[Writable]
	public class TileWideSmallImageAndText04 : TileSquareImage
	{
        /// <summary>
        /// Stays null until set, and a serialized copy that omits this member also leaves it null
        /// after loading.
        /// </summary>
        private string largeText = null;
        [WritableValue]
        [DataMember]
        public string LargeText
        {
            get
            {
                return this.largeText;
            }
            set
            {
                this.largeText = value;
            }
        }

        private string smallText = null;
        [WritableValue]
        [DataMember]
        public string SmallText
        {
            get
            {
                return this.smallText;
            }
            set
            {
                this.smallText = value;
            }
        }
    }
}
