/*
 * Holds one text value for a tile as a writable data-contract object extending AbstractTileReturn.
 * The property stores whatever string it is given, null included, with no encoding or checking.
 */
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
    [DataContract]
    [Writable]
    public class TileSimpleHTMLText : AbstractTileReturn
    {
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
