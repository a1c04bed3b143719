/*
 * Content control for an action layer whose template may supply an arrow polyline and a close
 * button. The button closes the owning Layer, and the arrow is drawn at the StickTo height when
 * StickTo is set and when the template is applied.
 */
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;
using TorveNor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace NorbeTix.UI.Actions
{
	public class ActionLayerHost : ContentControl
	{
		private Point stickTo;
		private Polyline arrowElement;
		private Button closeLayerButton;
		private SilverLayer layer;

		public ActionLayerHost()
		{
			ThemeManager.SetStyleKey(this, "ActionLayerHost");
		}

		public Point StickTo
		{
			get
			{
				return stickTo;
			}
			set
			{
				stickTo = value;
				UpdateArrowPosition();
			}
		}
		public SilverLayer Layer
		{
			get => layer;
			set => layer = value;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this.arrowElement = GetTemplateChild("ArrowIndicator") as Polyline;

			// Unhooks the previous template's button so a reapplied template does not keep a stale
			// handler.
			if (this.closeLayerButton != null)
				this.closeLayerButton.Click -= new RoutedEventHandler(OnCloseLayerButtonClick);

			this.closeLayerButton = GetTemplateChild("CloseLayerButton") as Button;

			if (this.closeLayerButton != null)
				this.closeLayerButton.Click += new RoutedEventHandler(OnCloseLayerButtonClick);

			this.UpdateArrowPosition();
		}

		private void OnCloseLayerButtonClick(object sender, RoutedEventArgs e)
		{
			if (this.Layer != null)
				this.Layer.Close();
		}

		private void UpdateArrowPosition()
		{
			// Until the template is applied there is no arrow; OnApplyTemplate calls back here to
			// draw it then.
			if (arrowElement == null)
				return;

			var height = StickTo.Y;

			//draw the arrow
			arrowElement.Points.Add(new Point(0, height + 8));
			// The points run from 8 below the anchor, to a tip 9 units left of it, to 8 above.
			arrowElement.Points.Add(new Point(-9, height));
			arrowElement.Points.Add(new Point(0, height - 8));
		}
	}
}
