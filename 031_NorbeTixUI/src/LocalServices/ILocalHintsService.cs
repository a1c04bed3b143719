using System;
using System.Windows;
using NorbeTix.UI.Controls.Layers;
using TorveNor.Design.Hints;

namespace NorbeTix.UI.LocalServices
{
    public interface ILocalHintsService
    {
        /// <summary>
        /// Hides any hints that have been shown
        /// </summary>
        void HideHints(SilverLayer openedLayer = null);
        /// <summary>
        /// Shows the hints the handler supplies.
        /// </summary>
        void ShowHints(IHintsHandler handler);

        /// <summary>
        /// cleanup is optional and defaults to null.
        /// </summary>
        void ShowHint(UIElement target, AbstractHintData hint, Action cleanup = null);
    }
}
