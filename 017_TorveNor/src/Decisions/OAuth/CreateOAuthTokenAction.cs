using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace Decisions.OAuth
{
    /// <summary>
    /// Folder action that starts getting a new OAuth token. The client handler asks for the
    /// provider and token settings and runs the provider's authorization through
    /// IOAuthTokenService, which stores the token in the tokens folder.
    /// </summary>
    [DataContract]
    public sealed class CreateOAuthTokenAction : BaseActionType
    {
        public CreateOAuthTokenAction()
            : base("Add Token", "Requests a new OAuth token from a provider")
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateOAuthTokenActionHandler");
            this.MvcActionHandler = new MvcActionHandler("CreateOAuthTokenActionHandler", true);
        }
    }
}
