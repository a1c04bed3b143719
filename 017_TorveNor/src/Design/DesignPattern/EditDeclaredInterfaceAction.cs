/*
 * Edit action for a declared interface. It carries only the interface's name in its data contract
 * and is handled by EditDeclaredInterfaceActionHandler.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Design.Flow;
namespace TorveNor.Design.DesignPattern
{
    [DataContract]
    public sealed class EditDeclaredInterfaceAction : BaseActionType
    {
        public EditDeclaredInterfaceAction(DeclaredInterface di)
            : base("Edit", "Edits the declared interface", null)
        {
            MvcActionHandler = new MvcActionHandler("EditDeclaredInterfaceActionHandler", true);
            this.DeclaredInterfaceName = di.EntityName;
        }

        [DataMember]
        public string DeclaredInterfaceName { get; private set; }
    }
}
