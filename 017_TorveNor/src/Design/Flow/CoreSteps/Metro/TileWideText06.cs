/*
 * Stores six numbered SmallText lines for a wide text tile derived from AbstractMetroTileReturn.
 * The properties are plain field wrappers with no validation or notification, so the class is only
 * a serializable set of strings for the WritableValue and DataMember handling.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[DataContract]
	[Writable]
	public class TileWideText06 : AbstractMetroTileReturn
	{
        /// <summary>
        /// Null is both the initializer and the CLR default, so an instance rebuilt by
        /// deserialization, which skips initializers, starts out the same as a newly constructed
        /// one.
        /// </summary>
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
        /// <summary>
        /// The attributes are listed in the opposite order from the neighbouring properties; that
        /// order has no effect on how C# applies them.
        /// </summary>
        [DataMember]
        [WritableValue]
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

        private string smallText5 = null;
        [WritableValue]
        [DataMember]
        public string SmallText5
        {
            get
            {
                return this.smallText5;
            }
            set
            {
                this.smallText5 = value;
            }
        }

        private string smallText6 = null;
        [WritableValue]
        [DataMember]
        public string SmallText6
        {
            get
            {
                return this.smallText6;
            }
            set
            {
                // Any value, null included, replaces the previous one outright.
                this.smallText6 = value;
            }
        }
    }
}
