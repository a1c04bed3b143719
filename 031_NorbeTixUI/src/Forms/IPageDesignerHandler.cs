/*
 * Page designers initialize from designer information alone.
 */
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Forms
{
    public interface IPageDesignerHandler: IDesignerHandler
    {
        void Initialize(DesignerInformation info);
    }
}
