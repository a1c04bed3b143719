/*
 * A SilverLayer variant for the Intellibox menu, placed in the "Dialog" group without an overlay.
 * SetLayout pins the layer to a target element through an AttachedLayoutStrategy and records the
 * alignment that the Content setter applies to its content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls.IntelligentTextBox
{
    public class IntelliboxContextMenuLayer : NorbeTix.UI.Controls.Layers.SilverLayer
    {
        private HorizontalAlignment horizontalAlignment;
        private VerticalAlignment verticalAlignment;

        public IntelliboxContextMenuLayer()
            : base()
        {
            this.LayerGroupId = "Dialog";
            this.ShowOverlay = false;
            this.AutoClose = false;
            horizontalAlignment = HorizontalAlignment.Left;
            verticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// The stored alignments are applied only when Content is assigned. Values passed to
        /// SetLayout later do not change content that is already set.
        /// </summary>
        public override System.Windows.FrameworkElement Content
        {
            get
            {
                return base.Content;
            }
            set
            {
                base.Content = value;
                    if (base.Content != null)
                    {
                        this.Content.HorizontalAlignment = horizontalAlignment;
                        this.Content.VerticalAlignment = verticalAlignment;
                    }
            }
        }
        
        public void SetLayout(FrameworkElement target, Double offsetLeft, Double offsetTop,
            Double offsetRight, Double offsetBottom, Boolean makeSameWidth, Boolean makeSameHeight,
            HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // The target's global rectangle is captured at call time, and the offsets are measured
            // from it. NaN offsets on the right and bottom are passed through to the strategy
            // unchanged.
            this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(target), offsetLeft, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight);
            this.horizontalAlignment = horizontalAlignment;
            this.verticalAlignment = verticalAlignment;
        }
    }
}
