/*
 * A drop-down layer that attaches its content to a target element, in the "Window" layer group and
 * with an overlay. Show places the content beside the target, test-arranges it against the root
 * visual's size, and flips it above or to the left when it would run off the bottom or right edge.
 * While shown, it follows the target's size changes and nudges the offsets back inside the root
 * area.
 */
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using System.Windows;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	public class SilverDropDownLayer : SilverLayer
	{
		public SilverDropDownLayer() : base()
		{
            LayerGroupId = "Window";
            ShowOverlay = true;
            OverlayStyle = ThemeManager.Instance.GetStyle("SilverDropDownOverlay");
		}

		private FrameworkElement target;

		/// <summary>
		/// Measures and arranges Content against the full root size before anything is shown, so
		/// Content must already be set when this is called.
		/// </summary>
		public virtual void Show(FrameworkElement target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom, bool makeSameWidth, bool makeSameHeight, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
		{
		    this.target = target;
		    this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(this.target), offsetLeft, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight);
			this.Content.HorizontalAlignment = horizontalAlignment;
			Content.VerticalAlignment = verticalAlignment;

            // test if it fits without clipping
            Rect listBoxRect = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
            Content.Measure(new Size(listBoxRect.Width, listBoxRect.Height));
            Rect contentRect = this.LayoutStrategy.ArrangeContent(Content, Content.DesiredSize); 

            // Flips the content above the target. If the space above the arranged top exceeds the
            // content height, offsetTop becomes minus that height, so a top of 500 and a height of
            // 200 give -200; otherwise it becomes NaN. The rebuilt strategy drops the bottom
            // offset, and the right-edge check below reuses these updated values.
            if (contentRect.Bottom > listBoxRect.Height)
		    {
                // would be clipped. flip orientation
                offsetTop = (contentRect.Top - Content.DesiredSize.Height) > 0 ? -Content.DesiredSize.Height : double.NaN; // should be the height of the content
                offsetBottom = double.NaN;
                this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(this.target), offsetLeft, offsetTop, offsetRight, double.NaN, makeSameWidth, makeSameHeight);
                Content.VerticalAlignment = VerticalAlignment.Bottom;
		    }
            // Applies the same flip for width, rebuilding the strategy with a NaN left offset; it
            // tests the rectangle from the first arrangement, not from the flipped one.
            if (contentRect.Right > listBoxRect.Width)
            {
                // would be clipped. flip orientation
                offsetRight = (contentRect.Left - Content.DesiredSize.Width) > 0 ? -Content.DesiredSize.Width : double.NaN; // should be the width of the content
                this.LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(this.target), double.NaN, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight);
                Content.HorizontalAlignment = HorizontalAlignment.Left;
            }

            Show();
		}

		protected override void OnAfterShow()
		{
			base.OnAfterShow();
		    // Subscribed only after showing and removed before closing, so repeated show and close
		    // cycles do not stack handlers on the target.
		    if (this.target != null) this.target.SizeChanged += this.OnTargetSizeChanged;
		}

		protected override void OnBeforeClose()
		{
			if (this.target != null) this.target.SizeChanged -= this.OnTargetSizeChanged;
			base.OnBeforeClose();
		}

		/// <summary>
		/// Arranges once and shifts each overflowing edge back by its overflow. A bottom of 820
		/// against a root height of 800, with offsetTop 10, makes offsetTop -10. A NaN or infinite
		/// offset is replaced by 0 instead.
		/// </summary>
		private void OnTargetSizeChanged(object sender, SizeChangedEventArgs e)
		{
		    if (this.Content == null) return;
		    var al = this.LayoutStrategy as AttachedLayoutStrategy;
		    if (al == null) return;
		    Rect listBoxRect = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
		    Rect contentRect = al.ArrangeContent(Content, Content.DesiredSize);
		    if (contentRect.Bottom > listBoxRect.Height)
		    {
		        al.offsetTop = double.IsNaN(al.offsetTop) || double.IsInfinity(al.offsetTop) ? 0 : (al.offsetTop - (contentRect.Bottom - listBoxRect.Height));
		        al.ArrangeContent(Content, Content.DesiredSize);
		    }

		    if (contentRect.Right > listBoxRect.Width)
		    {
		        al.offsetLeft = double.IsNaN(al.offsetLeft) || double.IsInfinity(al.offsetLeft) ? 0 : (al.offsetLeft - (contentRect.Right - listBoxRect.Width));
		        al.ArrangeContent(Content, Content.DesiredSize);
		    }
		}
	}
}
