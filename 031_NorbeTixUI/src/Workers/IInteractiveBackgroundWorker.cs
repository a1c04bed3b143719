/*
 * Worker that can also show or hide a UI control, optionally interactive and without title and
 * details.
 */
using System.Windows;

namespace NorbeTix.UI.Workers
{
    public interface IInteractiveBackgroundWorker: IBackgroundWorker
    {
        void ShowControl(UIElement element, bool interactive);
        void ShowControl(UIElement element, bool interactive, bool hideTitleAndDetails);
        void HideInteractiveControl();
    }
}
