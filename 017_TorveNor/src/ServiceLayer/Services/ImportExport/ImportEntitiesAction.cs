/*
 * Declares a serializable import action that wires CLI, MVC and default Silverlight handlers for
 * entity import. Each instance builds its own CLI and MVC handler objects and assigns them in the
 * constructor. After running, the action refreshes both the tree and the owning folder, and it is
 * not offered on mobile. ImportZip is a serialized flag carried with the action.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    [DataContract]
    public class ImportEntitiesAction : BaseActionType
    {
        /// <summary>
        /// The CLI handler is identified by a fully qualified type name string rather than a type
        /// reference.
        /// </summary>
        readonly CLIActionHandler cliHandler = new CLIActionHandler(
         "TorveNor.Services.CLI.ImportExport.ImportEntitiesHandler");
        readonly MvcActionHandler mvcActionHandler = new MvcActionHandler(
         "ImportEntitiesActionHandler",
         true);

        public ImportEntitiesAction(string name, string description, string category) : base(name, description, category) 
        {
            CLIActionHandler = this.cliHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ImportEntitiesActionHandler");
            MvcActionHandler = this.mvcActionHandler;
            this.RefreshScope = ActionRefreshScope.TreeAndOwningFolder;
            MobileSupportedAction = false;
        }

        [DataMember]
        public bool ImportZip { get; set; }
    }
}
