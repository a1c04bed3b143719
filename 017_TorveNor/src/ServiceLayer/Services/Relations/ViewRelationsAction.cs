using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// Opens the relations view of an account, a group or a relation; the client builds the
    /// relations tree from SourceType and SourceId.
    /// </summary>
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public class ViewRelationsAction : BaseActionType
    {
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("ViewRelationsActionHandler", false);

        public ViewRelationsAction(string name, string description, string category, ViewRelationsActionSourceType sourceType, string sourceId)
            : base(name, description, category)
        {
            this.SourceType = sourceType;
            this.SourceId = sourceId;
            this.MvcActionHandler = mvcHandler;
        }

        [DataMember]
        public ViewRelationsActionSourceType SourceType { get; set; }

        /// <summary>
        /// The account or group id; not needed when SourceType is Relation.
        /// </summary>
        [DataMember]
        public string SourceId { get; set; }
    }
}
