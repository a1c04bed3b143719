using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.Flow;
using System.Web;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    // Marking the class as Writeable allows it to be stored directly in the Configuration Storage as a its own instance.
    [DataContract]
    [Writable]
    public class TileSimpleText : AbstractTileReturn
    {
        /// <summary>
        /// Stored and returned as given; nothing here trims, escapes or checks for null.
        /// </summary>
        private string text;

        [DataMember]
        [WritableValue]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }
}
