/*
 * Hosts suggestion content in a layer that joins the "Dialog" group, shows no overlay and closes
 * automatically, and places that content relative to a target element. SetLayout builds an
 * attached layout strategy from the target's global rectangle, the offsets and the size-matching
 * flags, and it stores the requested alignments. The Content setter then applies the stored
 * alignments to the content. SetTarget calls SetLayout before it assigns Content, so the new
 * alignments reach the new content.
 */
using NorbeTix.UI.Controls.Layers;
using System.Windows;

namespace NorbeTix.UI.Controls
{
    internal sealed class SilverSuggestionBoxLayer : SilverLayer
    {
        /// <summary>
        /// Pending alignments, applied whenever Content is assigned; they default to Left and Top.
        /// </summary>
        private HorizontalAlignment horizontalAlignment;
        private VerticalAlignment verticalAlignment;

        public SilverSuggestionBoxLayer()
        {
            LayerGroupId = "Dialog";
            ShowOverlay = false;
            AutoClose = true;
            horizontalAlignment = HorizontalAlignment.Left;
            verticalAlignment = VerticalAlignment.Top;
        }

        public override FrameworkElement Content
        {
            get
            {
                return base.Content;
            }
            set
            {
                base.Content = value;
                // Checks the base getter after assignment, so assigning null skips the alignment
                // step.
                if (Content != null)
                {
                    Content.HorizontalAlignment = horizontalAlignment;
                    Content.VerticalAlignment = verticalAlignment;
                }
            }
        }

        public void SetTarget(FrameworkElement content, FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom,
                     bool makeSameWidth, bool makeSameHeight, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // Null content returns at once and leaves both the layout strategy and the current
            // content unchanged.
            if (content == null)
                return;

            // Layout must come first: the Content setter reads the alignment fields that this call
            // updates.
            SetLayout(target, offsetLeft, offsetTop, offsetRight, offsetBottom, 
                      makeSameWidth, makeSameHeight, horizontalAlignment, verticalAlignment);
            Content = content;
        }

        public void SetLayout(FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom,
                     bool makeSameWidth, bool makeSameHeight, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(target), offsetLeft, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight);
            // Only stored here, so content that is already shown keeps its old alignment until
            // Content is assigned again.
            this.horizontalAlignment = horizontalAlignment;
            this.verticalAlignment = verticalAlignment;
        }
        
    }
}
