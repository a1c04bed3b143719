/*
 * Declares an action that uninstalls a service. Only the client handler named
 * UninstallServiceHandler handles it, and it holds no data of its own.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class UninstallServiceAction : BaseActionType
    {
        /// <summary>
        /// The two-argument form passes a null category to the three-argument constructor.
        /// </summary>
        public UninstallServiceAction(String name, String description)
            : this(name, description, null)
        {
        }

        public UninstallServiceAction(String name, String description, String category)
            : base(name, description, category)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("UninstallServiceHandler");

        }
    }


}
