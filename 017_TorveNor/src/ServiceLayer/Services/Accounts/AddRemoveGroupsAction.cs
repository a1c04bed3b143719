/*
 * Multi-selection action over Group entities that passes the current selection and a list fetched
 * through a static ORM to the base action.
 */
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
        /// <summary>
        /// Shared by all instances; each constructor call runs orm.Fetch(false) again, so the
        /// choice list is read on every construction rather than cached.
        /// </summary>
        private static ORM<Group> orm = new ORM<Group>();

        /// <summary>
        /// The choices are every group; the selection given is checked.
        /// </summary>
        public AddRemoveGroupsAction(string name, string description, string category, InvokeServiceParamMethod<Group[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, Group[] currentSelection)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection ?? new Group[0], orm.Fetch(false))
        {
        }
    }
}
