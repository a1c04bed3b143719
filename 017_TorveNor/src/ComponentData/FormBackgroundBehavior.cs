/*
 * Makes a form a reusable form background and limits its toolbox to elements whose registration
 * lists the form background element type; elements with no registration id, or none found, stay
 * allowed.
 */
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ComponentData
{
  public class FormBackgroundBehavior : DefaultFormBehavior
  {
    public override string Name => "Form Background";

    public override string Category => "Form Background";

    public override bool IsAllowed(FormToolboxInformation toolboxInfo) => base.IsAllowed(toolboxInfo) && this.IsAllowedForElementType(toolboxInfo, ElementType.FormBackgroundElement);

    public override ElementType BasicElementType => ElementType.FormBackground;

    public override string CreateGalleryImage => "behavior icons|sub-dialog.svg";

    public override string GetDescription() => "A way to set a reusable background to your Decisions Forms.";
  }
}
