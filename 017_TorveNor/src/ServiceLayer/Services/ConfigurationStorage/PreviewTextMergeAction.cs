/*
 * Action that previews a text merge, carrying a serialized sub-element type that defaults to Text
 * and a flag for viewing cells in MVC.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using Actions.Handlers;
using ServiceLayer.Services;
using System.Runtime.Serialization;

/// <summary>
/// This action allows the user to preview a certain textmerge.
/// </summary>
[DataContract]
public sealed class PreviewTextMergeAction : RegistrationElementAction
{
    [DataMember]
    public string SubElementType { get; set; }
    /// <summary>
    /// Neither constructor sets this, so it starts as false.
    /// </summary>
    [DataMember]
    public bool ViewCellsInMVC { get; set; }

    /// <summary>
    /// Chains to the two-argument constructor, so SubElementType is Text unless one is given.
    /// </summary>
    public PreviewTextMergeAction(string elementRegistrationId) : this(elementRegistrationId, "Text")
    {
    }

    public PreviewTextMergeAction(string elementRegistrationId, string subElementType)
        : base("Preview TextMerge", "Previews the TextMerge", null, elementRegistrationId)
    {
        SubElementType = subElementType;
        this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PreviewTextMergeActionHandler");
        // Both settings carry the same handler name, so each client type resolves its own
        // PreviewTextMergeActionHandler.
        this.MvcActionHandler = new MvcActionHandler("PreviewTextMergeActionHandler");
    }

}
