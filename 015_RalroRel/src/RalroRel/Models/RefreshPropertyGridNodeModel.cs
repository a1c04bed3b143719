/*
 * Data holder that pairs an editor ID with a path string as the input for refreshing a property
 * grid node. It has no behaviour of its own.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace RalroRel.Models
{
    public class RefreshPropertyGridNodeModel
    {
        public string EditorID { get; set; }
        public string PathString { get; set; }

    }
}
