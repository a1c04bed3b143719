/*
 * Describes the action that opens the theme editor, either in general or, when given an entity id,
 * for one theme. Both constructors attach an MVC handler named after the action's runtime type.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class ThemeEditorAction : BaseActionType
    {
        [DataMember]
        public string EntityId { get; set; }

        public ThemeEditorAction()
            : base("Theme Editor", "edit theme")
        {
            CreateMvcHandler();
        }

        public ThemeEditorAction(string entityId)
            : base("Edit theme", "edits theme")
        {
            CreateMvcHandler();
            this.EntityId = entityId;
        }

        private void CreateMvcHandler()
        {
            // The handler name is the runtime type name plus "Handler", here
            // ThemeEditorActionHandler; a subclass would get its own name.
            this.MvcActionHandler = new MvcActionHandler(this.GetType().Name + "Handler", true);
        }
    }
}
