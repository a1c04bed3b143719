/*
 * Form designers initialize with a surface, designer info, and flow session and step ids.
 */
using System.Windows;
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Forms
{
    public interface IFormDesignerHandler: IDesignerHandler
    {
        void Initialize( UIElement surface, DesignerInformation info, 
            bool isRanFromFlow, string flowSessionId, string flowStepId);
    }
}
