/*
 * Holds one SmallText string for a wide text tile derived from AbstractMetroTileReturn; it starts
 * null, accepts any value without checks and is serialized as a DataMember.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    [Writable]
    [DataContract]
    public class TileWideText04 : AbstractMetroTileReturn
    {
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
