/*
 * A design-time panel keeps its border as a per-side Thickness and its corners as a CornerRadius,
 * and exposes editor-facing DesignerThickness and DesignerCornerRadius wrappers that convert to
 * and from them. Setting a wrapper builds a new struct and assigns it through the underlying
 * property, so that property's notifications fire before the wrapper's own. The inherited
 * single-value border width and corner radius are hidden, and their setters ignore writes.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using System.Windows;

namespace Welnotec.Designers.Forms.Containers {
	[System.Obsolete]
	public sealed class SilverCurvePanel : SilverCanvas, IFormContainerEx {

		private Thickness borderThickness;
		/// <summary>
		/// One unit on every side; the constructor copies it into borderThickness as the starting
		/// border.
		/// </summary>
		private Thickness thickness = new Thickness(1);

		public SilverCurvePanel() {
			ComponentName = "CurvePanel";
			this.borderThickness = this.thickness;
		}

		[PropertyHidden]
		public override double DesignerCornerRadius { get { return base.DesignerCornerRadius; } set { } }

		[PropertyHidden]
		public override double BorderWidth { get { return base.BorderWidth; } set { } }

		[PropertyClassification(201, "Border color", new string[] { "View" })]
		[PropertyHiddenByValue("PanelBorderWidth", 0d, true)]
		[ColorPickerEditor(false, false)]
		[WritableValue]
		public override DesignerColor BorderDesignerColor {
			get { return base.BorderDesignerColor; }
			set { base.BorderDesignerColor = value; }
		}

		[WritableValue]
		[PropertyHidden]
		public Thickness PanelBorder {
			get {
				return this.borderThickness;
			}
			set {
				// Thickness is a struct compared by value, so an unchanged border raises no
				// notifications.
				if (this.borderThickness == value)
					return;
				this.borderThickness = value;
				OnPropertyChanged("PanelBorder");
				// PanelBorderWidth has no field of its own, so this notification is how listeners
				// learn its value moved.
				OnPropertyChanged("PanelBorderWidth");
			}
		}

		[ThicknessEditor]
		[PropertyClassification(200, "Border", new string[] { "View" })]
		public DesignerThickness PanelBorderInfo {
			get {
				return new DesignerThickness(this.PanelBorder.Top, this.PanelBorder.Right, this.PanelBorder.Bottom, this.PanelBorder.Left);
			}
			set {
				var thicness = new Thickness();
				thicness.Top = value.Top;
				thicness.Right = value.Right;
				thicness.Bottom = value.Bottom;
				thicness.Left = value.Left;
				// Assigning through PanelBorder raises PanelBorder and PanelBorderWidth before
				// this wrapper's notification.
				this.PanelBorder = thicness;
				OnPropertyChanged(nameof(PanelBorderInfo));
			}
		}

		[PropertyHidden]
		public double PanelBorderWidth {
			// Mean of the four sides: Left 2, Top 2, Right 0, Bottom 0 gives 4 / 4 = 1.
			get { return (this.borderThickness.Left + this.borderThickness.Top + this.borderThickness.Right + this.borderThickness.Bottom) / 4; }
		}

		[WritableValue]
		[PropertyHidden]
		public override CornerRadius CornerRadius {
			get {
				return base.CornerRadius;
			}
			set {
				base.CornerRadius = value;
			}
		}

		[PropertyClassification(1, "Corner radius", new string[] { "Display", "Style" })]
		[CornerRadiusEditor]
		public DesignerCornerRadius CornerRadiusInfo {
			get {
				// Corners are passed bottom-left, bottom-right, top-left, top-right.
				return new DesignerCornerRadius(this.CornerRadius.BottomLeft, this.CornerRadius.BottomRight, this.CornerRadius.TopLeft, this.CornerRadius.TopRight);
			}
			set {
				var cornerRadius = new CornerRadius();
				cornerRadius.BottomLeft = value.BottomLeft;
				cornerRadius.BottomRight = value.BottomRight;
				cornerRadius.TopLeft = value.TopLeft;
				cornerRadius.TopRight = value.TopRight;
				this.CornerRadius = cornerRadius;
				OnPropertyChanged(nameof(CornerRadiusInfo));
			}
		}
	}
}
