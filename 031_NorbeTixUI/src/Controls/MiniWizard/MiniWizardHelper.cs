using System.Windows;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls.MiniWizard
{
    /// <summary>Provides static helper methods for interaction with mini wizards.</summary>
    public static class MiniWizardHelper
    {
        /// <summary>
        /// Displays a new mini wizard using the supplied element as the target point.
        /// </summary>
        /// <param name="stickTo">The UI element that the wizard will point to.</param>
        /// <param name="firstStep">The first step.</param>
        /// <param name="width">The desired width of the wizard. If omitted the wizard will be sized automatically.</param>
        public static IMiniWizardPanel DisplayWizard(UIElement stickTo, IMiniWizardStep firstStep, double width = double.NaN)
        {
            // The element is wrapped as a GlobalRectangle covering its area; a null check here
            // gives the caller's parameter name rather than failing inside the wrapper.
            if (stickTo == null) throw new System.ArgumentNullException("stickTo");
            return DisplayWizard(new GlobalRectangle(stickTo), firstStep, width);
        }

        /// <summary>
        /// Displays a new mini wizard using the supplied point as the target point.
        /// </summary>
        /// <param name="stickTo">The point that the wizard will point to.</param>
        /// <param name="firstStep">The first step.</param>
        /// <param name="width">The desired width of the wizard. If omitted the wizard will be sized automatically.</param>
        public static IMiniWizardPanel DisplayWizard(GlobalPoint stickTo, IMiniWizardStep firstStep, double width = double.NaN)
        {
            if (stickTo == null) throw new System.ArgumentNullException("stickTo");
            // A point is treated as a zero-size rectangle, so the same layout code positions the
            // wizard against it.
            return DisplayWizard(new GlobalRectangle(stickTo.SourceElement, stickTo.SourcePoint, new Size(0, 0)), firstStep, width);
        }

        /// <summary>
        /// Displays a new mini wizard using the supplied area as the target.
        /// </summary>
        /// <param name="stickTo">The area that the wizard will point to.</param>
        /// <param name="firstStep">The first step.</param>
        /// <param name="width">The desired width of the wizard. If omitted the wizard will be sized automatically.</param>
        public static IMiniWizardPanel DisplayWizard(GlobalRectangle stickTo, IMiniWizardStep firstStep, double width = double.NaN)
        {
            if (stickTo == null) throw new System.ArgumentNullException("stickTo");
            if (firstStep == null) throw new System.ArgumentNullException("firstStep");

            // The layer builds the panel and layout strategy; NaN width leaves the panel to size
            // itself.
            MiniWizardLayer layer = new MiniWizardLayer(stickTo, firstStep, width);
            // The layer is returned already shown, so callers only need it to subscribe to Closed
            // or close it.
            layer.Show();
            return layer;
        }
    }
}
