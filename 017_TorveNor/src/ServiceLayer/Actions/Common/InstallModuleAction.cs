/*
 * Describes an action that installs the module named by ModuleName, with an MVC handler as the
 * only handler it sets. The two shorter constructors chain to the full one with
 * ActionRefreshScope.None, and the shortest also passes a null category.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class InstallModuleAction : BaseActionType
    {
        
        public InstallModuleAction(string name, string description, string moduleName) :
            this(name, description, null, moduleName, ActionRefreshScope.None) { }
        public InstallModuleAction(string name, string description, string category, string moduleName) :
            this(name, description, category, moduleName, ActionRefreshScope.None) { }
        /// <summary>
        /// Field initializers run before the base constructor, so this handler already exists when
        /// the constructor body assigns it.
        /// </summary>
        private readonly MvcActionHandler mvcActionHandler = new MvcActionHandler("InstallModuleActionHandler", true);
        public InstallModuleAction(string name, string description, string category, string moduleName, ActionRefreshScope refreshScope)
            : base(name, description, category, refreshScope)
        {
            ModuleName = moduleName;
            MvcActionHandler = mvcActionHandler;
        }

        [DataMember]
        public String ModuleName { get; set; }
    }
}
