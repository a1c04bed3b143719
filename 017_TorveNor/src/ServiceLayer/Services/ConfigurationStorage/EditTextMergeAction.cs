/*
 * Defines the action that opens an existing text merge for editing, with the same handler name
 * given to both the Silverlight and MVC clients.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using Actions.Handlers;
using ServiceLayer.Services;
using System.Runtime.Serialization;

/// <summary>
/// This action allows the user to modify an existing textmerge.
/// </summary>
[DataContract]
public sealed class EditTextMergeAction : RegistrationElementAction
{
    public EditTextMergeAction(string elementRegistrationId)
        : base("Edit TextMerge", "Edits the textmerge", null, elementRegistrationId)
    {
        this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditTextMergeActionHandler");
        // Both settings carry the same name, so each client type resolves its own
        // EditTextMergeActionHandler.
        this.MvcActionHandler = new MvcActionHandler("EditTextMergeActionHandler");
    }
}
