/*
 * Editable container contract covering adding, labelling, removing, replacing and updating
 * children with their FormComponentInfo, and pasting alongside a CanPaste flag. It also gives
 * per-child interaction info and context providers. OverrideContextProvider receives the original
 * provider, so an implementation can return it unchanged.
 */
using TorveNor.Design.Form;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Forms
{
    public interface IFormContainerEx : IFormContainer
    {
        void AddChild( IFormComponent child, FormComponentInfo componentInfo);
        void AddLabel( string componentId, IFormComponent labelComponent, FormComponentInfo labelComponentInfo);
        void RemoveChild( IFormComponent child );
        void ReplaceChild(IFormComponent child, IFormComponent newChild);
        void UpdateChild(IFormComponent child, FormComponentInfo componentInfo);
        bool CanPaste { get; }
        void Paste(IFormComponent component, FormComponentInfo componentInfo);
        IContextProvider OverrideContextProvider(IFormComponent child, IContextProvider original);
        ElementInteractionInfo GetChildInteractionInfo(IFormComponent child);
    }
}
