/*
 * Gives the diagram tile start step its default appearance. The shape is a circular waypoint with
 * no image, in solid colors, and the same size as the end step.
 */
using TorveNor.Design.Flow.Annotations;
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;

namespace TorveNor.Design.Flow.DiagramTile
{
    [Writable]
    public class DiagramTileStartStep : ShapeStep
    {
        /// <summary>
        /// Each read returns a freshly built settings object, so edits made by one caller don't
        /// carry over to the next.
        /// </summary>
        public override FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // Keeping Width 34 and Height 63 equal to DiagramTileEndStep's values keeps both
                // tile endpoints the same size. Only the border and background colors differ.
                return new FlowStepShapeSettings()
                {
                    HasImage = false,
                    ShapeType = FlowStepShapeType.Waypoint,
                    WaypointType = FlowStepWaypointType.Circle,
                    Width = 34,
                    Height = 63,
                    ShapeSettings = new FlowStepCustomShapeSettings()
                    {
                        BorderColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#007A00"
                        },
                        BackgroundColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#00CC00"
                        }
                    }
                };
            }
        }
    }
}
