/*
 * Holds a single LargeText string for a wide text tile derived from AbstractMetroTileReturn; the
 * property stores whatever is assigned, null included, and is serialized as a DataMember.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[DataContract]
	[Writable]
	public class TileWideText03 : AbstractMetroTileReturn
	{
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
    }
}
