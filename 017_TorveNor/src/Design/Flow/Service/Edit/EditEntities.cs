/*
 * Defines two serializable shapes, each pairing an anchor data path with a variable list.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Web;
using System.Web.UI;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Runtime.ExceptionServices;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Debugging.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace TorveNor.Design.Flow.Service.Edit
{
    [DataContract]
    public class DataDescriptionsAndAnchor
    {
        [DataMember]
        public DataDescription[] Variables { get; set; }
        [DataMember]
        public string AnchorDataPath { get; set; }
    }

    /// <summary>
    /// Same shape as DataDescriptionsAndAnchor, but its variables are DataDescriptionWithValue, so
    /// values travel with the descriptions.
    /// </summary>
    [DataContract]
    public class AnchoredVariables
    {
        [DataMember]
        public DataDescriptionWithValue[] Variables { get; set; }
        [DataMember]
        public string AnchorDataPath { get; set; }
    }
}
