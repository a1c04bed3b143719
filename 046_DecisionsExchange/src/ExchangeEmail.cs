/*
 * Extends the flow's Email type with an Id string, which is serialized and writable like the
 * inherited fields.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using Microsoft.Exchange.WebServices.Data;
using System.Runtime.Serialization;

namespace Decisions.Exchange
{
    [DataContract]
    [Writable]
    public class ExchangeEmail : TorveNor.Design.Flow.CoreSteps.EMail.Email
    {
        [DataMember]
        [WritableValue]
        public string Id {get; set;}
    }
}
