/*
 * Gives the diagram tile end step its default appearance. The shape is a circular waypoint 34 wide
 * and 63 high with no image, and it uses fixed solid border and background colors.
 */
using TorveNor.Design.Flow.Annotations;
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;

namespace TorveNor.Design.Flow.DiagramTile
{
    [Writable]
    public class DiagramTileEndStep : ShapeStep
    {
        /// <summary>
        /// The getter builds a new settings object on every read. A caller can therefore change the
        /// returned instance without altering the defaults later callers receive.
        /// </summary>
        public override FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // Only the two color names differ from DiagramTileStartStep's defaults. Shape
                // type, waypoint type and size are the same there.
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
                            ColorName = "#7F2929"
                        },
                        BackgroundColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#FF5252"
                        }
                    }
                };
            }
        }
    }
}
