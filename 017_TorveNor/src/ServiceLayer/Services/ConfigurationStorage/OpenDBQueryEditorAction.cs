/*
 * Describes the action that opens the database query editor, either to create a query or, when
 * given an entity id, to edit one. Both constructors attach an MVC handler whose name is derived
 * from the action's runtime type.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class OpenDBQueryEditorAction : BaseActionType
    {
        [DataMember]
        public string EntityId { get; set; }

        public OpenDBQueryEditorAction()
            : base("Query Editor", "creates database query", "Other")
        {
            CreateMvcHandler();
        }

        public OpenDBQueryEditorAction(string entityId)
            : base("Edit Database Query", "edits database query")
        {
            CreateMvcHandler();
            this.EntityId = entityId;
        }

        private void CreateMvcHandler()
        {
            // The handler name is the runtime type name plus "Handler", here
            // OpenDBQueryEditorActionHandler; a subclass would get its own name.
            this.MvcActionHandler = new MvcActionHandler(this.GetType().Name + "Handler", true);
        }
    }
}
