/*
 * Carries five text settings for a wide text tile derived from AbstractMetroTileReturn: four
 * numbered SmallText lines and one LargeText. Each property is a bare wrapper over its own field,
 * marked WritableValue and DataMember, so values pass through serialization unchanged and unset
 * lines stay null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[DataContract]
	[Writable]
	public class TileWideText01 : AbstractMetroTileReturn
	{
        private string smallText1 = null;
        [WritableValue]
        [DataMember]
        public string SmallText1
        {
            get
            {
                return this.smallText1;
            }
            set
            {
                this.smallText1 = value;
            }
        }

        private string smallText2 = null;
        [WritableValue]
        [DataMember]
        public string SmallText2
        {
            get
            {
                return this.smallText2;
            }
            set
            {
                this.smallText2 = value;
            }
        }

        private string smallText3 = null;
        [WritableValue]
        [DataMember]
        public string SmallText3
        {
            get
            {
                return this.smallText3;
            }
            set
            {
                this.smallText3 = value;
            }
        }

        private string smallText4 = null;
        [WritableValue]
        [DataMember]
        public string SmallText4
        {
            get
            {
                return this.smallText4;
            }
            set
            {
                this.smallText4 = value;
            }
        }

        /// <summary>
        /// Declared last, but DataContractSerializer writes members without an explicit Order
        /// alphabetically, so LargeText is serialized ahead of SmallText1.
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
    }
}
