/*
 * Builds inline CSS strings for containers in the design editor. CreateContainerStyle joins the
 * border-radius, border-color, border-width and background rules in that order after
 * "overflow:hidden;". For containers that are not forms, it then adds absolute top and left
 * offsets taken from layout properties. CreateContainerPanelStyle builds the min and max size
 * rules of a stack panel and appends its background-image style. Color and gradient rules come
 * from RalroRel helper methods, and an unsupported gradient type adds no rule.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Containers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer.Services.Theme;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Helper class to create css style for design editor controls and container.
    /// </summary>
    public static class ContainerDesignerHelper
    {
        /// <summary>
        /// Each positive corner gets its radius plus half the border width, and every other corner
        /// gets 0. The values are written top-left, top-right, bottom-right, bottom-left, the order
        /// of the CSS shorthand. For example, TopLeft 4 with a border of 2 gives 5px. Any exception
        /// yields four zero radii.
        /// </summary>
        public static string GetBorderStyle(ContainerType containerType, CornerRadius cornerRadius, double borderWidth)
        {
            try
            {
                double uli = 0;
                double uri = 0;
                double lri = 0;
                double lli = 0;

                if (cornerRadius.TopLeft > 0)
                {
                    uli = cornerRadius.TopLeft + borderWidth/2;
                }

                if (cornerRadius.TopRight > 0)
                {
                    uri = cornerRadius.TopRight + borderWidth / 2;
                }

                if (cornerRadius.BottomRight > 0)
                {
                    lri = cornerRadius.BottomRight + borderWidth / 2;
                }

                if (cornerRadius.BottomLeft > 0)
                {
                    lli = cornerRadius.BottomLeft + borderWidth / 2;
                }

                return string.Format("border-radius:{0}px {1}px {2}px {3}px;", uli<0?0:uli, uri <0?0:uri, lri<0?0:lri, lli<0?0:lli);
            }
            catch (Exception)
            {
                return "border-radius:0px 0px 0px 0px;";
            }
        }

        /// <summary>
        /// A container with a transparent background gets "background:transparent;" here instead of
        /// a border color.
        /// </summary>
        private static string GetBorderColorStyle(SilverContainerBase container)
        {
            string Style = "background:transparent;";
            if (!container.TransparentBackground)
            {
                Style = string.Empty;
                if (container.BorderDesignerColor != null)
                {
                    switch (container.BorderDesignerColor.Type)
                    {
                        case ThemeGradientType.SolidColor:
                            {
                                Style = string.Format("border-color:{0};",
                                       RalroRel.Utilities.HtmlHelperExtensions.GetRGBAColor(null, container.BorderDesignerColor.ColorName, container.BorderDesignerColor.Opacity));
                            }
                            break;
                        case ThemeGradientType.LinearGradient:
                            {
                                Style =
                                    RalroRel.Utilities.HtmlHelperExtensions.GetStyleForLinearGradientColor(
                                        container.BorderDesignerColor.GradientDefinition,
                                        container.BorderDesignerColor.GradientDirection, true);
                            }
                            break;
                        // Radial gradients leave Style empty, so no border color is emitted.
                        case ThemeGradientType.RadialGradient:                           
                            break;
                        default:
                            Style = string.Empty;
                            break;                        
                    }

                }
            }
            return Style;
        }

        private static string GetBorderWidthStyle(SilverContainerBase container)
        {
            // A zero or negative width adds nothing. A positive width also sets a solid border
            // style.
            return (container.BorderWidth > 0) ? string.Format("border-width:{0}px;border-style:solid; border-collapse:separate;", container.BorderWidth):"";
        }

        private static string GetBackgroundStyle(SilverContainerBase container)
        {
            string Style = "background:transparent;";
            if (!container.TransparentBackground)
            {
                Style = string.Empty;

                if (container.BackgroundDesignerColor != null)
                {
                    switch (container.BackgroundDesignerColor.Type)
                    {
                        case ThemeGradientType.SolidColor:
                            {
                                Style = string.Format("background-color:{0};",
                                         RalroRel.Utilities.HtmlHelperExtensions.GetRGBAColor(null, container.BackgroundDesignerColor.ColorName, container.BackgroundDesignerColor.Opacity));
                            }
                            break;
                        case ThemeGradientType.LinearGradient:
                            {
                                Style =
                                    RalroRel.Utilities.HtmlHelperExtensions.GetStyleForLinearGradientColor(
                                        container.BackgroundDesignerColor.GradientDefinition,
                                        container.BackgroundDesignerColor.GradientDirection,false);
                            }
                            break;
                        case ThemeGradientType.RadialGradient:                            
                            break;
                        // Unknown gradient types also emit no background rule.
                        default:
                            Style = string.Empty;
                            break;
                    }
                }
            }
            return Style;
        }

        public static string CreateContainerStyle(ContainerType containerType, SilverContainerBase container, bool isForm, Dictionary<string,object> layoutProps)
        {
            string Style = "overflow:hidden;";

            // Copies the container's radii into the local struct, passing them in that
            // constructor's bottom-left, bottom-right, top-left, top-right order.
            Style += GetBorderStyle(ContainerType.VerticalStack, new CornerRadius(container.CornerRadius.BottomLeft, container.CornerRadius.BottomRight, container.CornerRadius.TopLeft, container.CornerRadius.TopRight), container.BorderWidth);
            Style += GetBorderColorStyle(container);
            Style += GetBorderWidthStyle(container);
            Style += GetBackgroundStyle(container);
            

            // Form containers get no position rules. Otherwise only the canvas top and left keys
            // are read, and the top key also switches the element to absolute positioning.
            if (!isForm)
            {
                if (layoutProps != null)
                {
                    foreach (var kv in layoutProps)
                    {
                        if (kv.Key == "canvas_child_info_top") Style += string.Format("top:{0}px;position:absolute;", kv.Value);
                        if (kv.Key == "canvas_child_info_left") Style += string.Format("left:{0}px;", kv.Value);
                    }
                }
            }
            return Style;
        }

        public static string CreateContainerPanelStyle(SilverStackBase container, RalroRel.Helpers.ImageInfoExtension imageInfoExtension)
        {
            // The four size limits come straight from the container's requested min and max width
            // and height.
            string style = string.Format("min-width:{0}px;min-height:{1}px;max-width:{2}px;max-height:{3}px;table;border: 0px;border-spacing: 0px;border-collapse:collapse;position:relative;", container.RequestedMinWidth, container.RequestedMinHeight, container.RequestedMaxWidth, container.RequestedMaxHeight);
            style += ZalvoVia.Mvc.Host.Helpers.Extenders.BackgroundImageStyle(container, imageInfoExtension);
            return style;
        }
        
    }
}
