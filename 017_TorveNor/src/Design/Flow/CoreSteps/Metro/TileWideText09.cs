/*
 * Pairs one LargeText with one SmallText for a wide text tile derived from
 * AbstractMetroTileReturn; both are plain serializable string properties with no checks.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[Writable]
	[DataContract]
	public class TileWideText09 : AbstractMetroTileReturn
	{
        /// <summary>
        /// Both fields start null, and a serialized copy that omits a member leaves it null on
        /// load.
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
