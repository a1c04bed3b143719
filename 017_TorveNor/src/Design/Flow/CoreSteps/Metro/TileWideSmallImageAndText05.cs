/*
 * Same shape as the other wide small-image tile: a TileSquareImage subclass whose LargeText and
 * SmallText strings are stored exactly as given, without validation or events.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[DataContract]
	[Writable]
	public class TileWideSmallImageAndText05 : TileSquareImage
	{
        /// <summary>
        /// DataContractSerializer skips field initializers when it rebuilds an object, but null is
        /// also the CLR default, so both paths start from the same state.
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
