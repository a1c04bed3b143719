/*
 * Lets a property editor show and set one background colour across several selected flow steps.
 * The getter reports the colour the steps share, and the setter writes a colour into each step's
 * shape settings and then raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Exposes settings that can be edited when multiple steps are selected.
    /// </summary>
    sealed class MultiStepSettingsWrapper : INotifyPropertyChanged
    {
        private readonly FlowStep[] steps;

        public MultiStepSettingsWrapper(FlowStep[] steps)
        {
            // A null array is replaced with an empty one, so the getter and setter can loop
            // without null checks.
            this.steps = steps ?? new FlowStep[0];
        }

        [PropertyClassification(10, "Background Color", "Common Settings")]
        public DesignerColor BackgroundColor
        {
            get
            {
                // A step without custom shape settings counts as Transparent. For example, two red
                // steps give red, while one red and one blue step give Transparent.
                var colors = steps.Select(s => s.ShapeSettings?.ShapeSettings != null ? s.ShapeSettings.ShapeSettings.BackgroundColor : DesignerColor.Transparent).ToArray();
                if (colors.Length > 1 && colors.Skip(1).All(c => c.Equals(colors[0]))) return colors[0];
                
                return DesignerColor.Transparent;
            }
            set
            {
                // Setting the colour the steps already share does nothing and raises no event.
                // Null skips this check and is written to every step.
                if (value != null && value.Equals(BackgroundColor)) return;

                foreach (var step in steps)
                {
                    // Missing settings objects are created here and attached at the end of the
                    // loop, so every step ends up holding the new colour.
                    var settings = step.ShapeSettings ?? new FlowStepShapeSettings(step);
                    if (settings.ShapeSettings == null) settings.ShapeSettings = new FlowStepCustomShapeSettings();
                    settings.ShapeSettings.BackgroundColor = value;
                    step.ShapeSettings = settings;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BackgroundColor)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
