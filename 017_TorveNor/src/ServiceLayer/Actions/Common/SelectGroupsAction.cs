/*
 * Describes a multi-group picker: it preloads the groups for the given IDs, exposes optional
 * filters, registers client handlers for the Silverlight, web form and MVC hosts, and passes the
 * final selection to a caller-supplied delegate through Process.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;

using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectGroupsAction : BaseActionType
    {
        private InvokeServiceParamMethod<Group[]> serviceMethod;

        [DataMember]
        public Group[] Groups { get; set; }

        /// <summary>
        /// Filters starts null; callers set it after construction to narrow which groups the picker
        /// offers.
        /// </summary>
        [DataMember]
        public string[] Filters
        {
            get;
            set;
        }

        public SelectGroupsAction(string name, string description, string category, string[] groupIDs, InvokeServiceParamMethod<Group[]> groups)
            : base(name, description, category)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }

            serviceMethod = groups;
            
            // Null or empty ID arrays leave Groups null; otherwise each ID costs one GroupService
            // lookup with the current user context.
            if (groupIDs != null && groupIDs.Length > 0)
            {
                List<Group> groupList = new List<Group>();
                foreach (string groupID in groupIDs)
                {
                    groupList.Add(GroupService.Instance.GetByID(UserContextHolder.GetCurrent(), groupID));
                }

                Groups = groupList.ToArray();
            }


            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PickGroupsActionHandler");

            // Unlike the other actions here, this one also names a web form handler by its full
            // type name.
            WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.PickGroupsActionHandler");

            MvcActionHandler = new MvcActionHandler("PickGroupsActionHandler", true);
        }

        /// <summary>
        /// Chains with a null category.
        /// </summary>
        public SelectGroupsAction(string name, string description, string[] groupIDs, InvokeServiceParamMethod<Group[]> groups)
            : this(name, description, null, groupIDs, groups)
        {
        }
        /// <summary>
        /// Forwards the selection as given; the stored delegate was checked for null in the
        /// constructor.
        /// </summary>
        public void Process(AbstractUserContext userContext, string entityID, Group[] groups)
        {
            serviceMethod(userContext, entityID, groups);
        }
    }
}
