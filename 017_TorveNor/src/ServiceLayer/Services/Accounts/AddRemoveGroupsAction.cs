using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [DataContract]
    public class AddRemoveGroupsAction : AbstractMakeMultiSelectionAction<Group>
    {
        private static ORM<Group> orm = new ORM<Group>();
    }
}
