/*
 * Container with per-side border thickness and per-corner radii, edited through designer wrapper
 * types. The base's uniform corner radius and border width are hidden and their setters ignore
 * assignments. Corners therefore change through CornerRadius or CornerRadiusInfo, and borders
 * through PanelBorder or PanelBorderInfo.
 */
using System.Windows;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;

namespace Welnotec.Designers.Forms.Containers
{
	/// <summary> Represents component with curved borders. </summary>
	public sealed class SilverCurvePanel : SilverCanvas		
	{
		#region Hide base properties

		[PropertyHidden]
		public override double DesignerCornerRadius
		{
			get { return base.DesignerCornerRadius; }
			// Assignments are dropped; the getter still averages the base CornerRadius.
			set { }
		}

		[PropertyHidden]
		public override double BorderWidth
		{
			get { return base.BorderWidth; }
			// Assignments are dropped; the base width keeps its current value.
			set { }
		}

		/// <summary>
		/// Its attributes name PanelBorderWidth instead of the hidden BorderWidth; get and set
		/// forward to the base.
		/// </summary>
		[PropertyClassification(201, "Border color", "View")]
		[PropertyHiddenByValue(nameof(PanelBorderWidth), 0.0, true)]
		[PropertyEditor("Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[WritableValue]
		public override DesignerColor BorderDesignerColor
		{
			get
			{
				return base.BorderDesignerColor;
			}
			set
			{
				base.BorderDesignerColor = value;
			}
		}
		#endregion


		private Thickness borderThickness;

		[WritableValue]
		[PropertyHidden]
		public Thickness PanelBorder
		{
			get { return borderThickness; }
			set
			{
				if (borderThickness == value)
					return;
				borderThickness = value;
				OnPropertyChanged("PanelBorder");
				// PanelBorderWidth is derived from the thickness, so its change is raised too.
				OnPropertyChanged("PanelBorderWidth");
			}
		}

		[ThicknessEditor]
		[PropertyClassification(200, "Border", "View")]
		public DesignerThickness PanelBorderInfo
		{
			// DesignerThickness takes Top, Right, Bottom, Left in that order.
			get { return new DesignerThickness(PanelBorder.Top, PanelBorder.Right, PanelBorder.Bottom, PanelBorder.Left); }
			set
			{
				PanelBorder = new Thickness
				{
					Top = value.Top,
					Right = value.Right,
					Bottom = value.Bottom,
					Left = value.Left
				};
				OnPropertyChanged("PanelBorderInfo");
			}
		}

		/// <summary>
		/// Average of the four sides, e.g. 2, 2, 0 and 0 give 1.
		/// </summary>
		[PropertyHidden]
		public double PanelBorderWidth => (borderThickness.Left + borderThickness.Top + borderThickness.Right + borderThickness.Bottom) / 4;

		#region properties corner radius

		[WritableValue]
		[PropertyHidden]
		public override CornerRadius CornerRadius
		{
			get { return base.CornerRadius; }
			set { base.CornerRadius = value; }
		}

		[PropertyClassification(1, "Corner radius", "Display", "Style")]
		[CornerRadiusEditor]
		public DesignerCornerRadius CornerRadiusInfo
		{
			get
			{
				// DesignerCornerRadius is built with the bottom corners first: BottomLeft,
				// BottomRight, TopLeft, TopRight.
				return new DesignerCornerRadius(CornerRadius.BottomLeft, CornerRadius.BottomRight, CornerRadius.TopLeft, CornerRadius.TopRight);
			}
			set
			{
				CornerRadius = new CornerRadius
				{
					BottomLeft = value.BottomLeft,
					BottomRight = value.BottomRight,
					TopLeft = value.TopLeft,
					TopRight = value.TopRight
				};
				OnPropertyChanged("CornerRadiusInfo");
			}
		}
		#endregion
	}
}
