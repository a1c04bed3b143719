/*
 * Makes a form an end form and limits its toolbox to elements whose registration allows end form
 * elements, or that have no registration id or no registration found.
 */
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ComponentData
{
  public class EndFormBehavior : DefaultFormBehavior
  {
    public override string Name => "End Form";

    public override string Category => "End Form";

    public override bool IsAllowed(FormToolboxInformation toolboxInfo) => base.IsAllowed(toolboxInfo) && this.IsAllowedForElementType(toolboxInfo, ElementType.EndFormElement);

    public override ElementType BasicElementType => ElementType.EndForm;

    public override string CreateGalleryImage => "behavior icons|form-end.svg";

    public override string GetDescription() => "A basic layout for confirmation messages.";
  }
}
