namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using System.Runtime.Serialization;
using Actions.Handlers;
using ServiceLayer.Services;

/// <summary>
/// This action allows the user to modify an existing rule.
/// </summary>
[DataContract]
public class EditMatrixRuleAction : RegistrationWithSampleElementAction
{
    /// <summary>
    /// Only an MVC handler is set here; no Silverlight handler is assigned.
    /// </summary>
    public EditMatrixRuleAction(string elementRegistrationId)
        : base("Edit Matrix Rule", "Edits the matrix rule", null, elementRegistrationId)
    {
        MvcActionHandler = new MvcActionHandler("EditMatrixRuleActionHandler");
    }
}
