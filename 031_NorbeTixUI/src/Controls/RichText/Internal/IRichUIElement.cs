/*
 * Rich text element: reads and writes its XML, shows its context menu, runs its action, and gives
 * runtime or design-time inline views.
 */
using System.Xml.Linq;
using C1.Silverlight.RichTextBox.Documents;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal interface IRichUIElement
    {
        void SetElement(XElement element);
        XElement GetElement();

        void ShowContextMenu();
        void RunAction();

        C1Inline GetRuntimeView();
        C1Inline GetDesignTimeView();

        void SetDesignContainer(C1Inline container);
    }
}
