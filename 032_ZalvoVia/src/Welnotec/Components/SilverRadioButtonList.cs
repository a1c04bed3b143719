/*
 * Configures a radio button list on top of ListBase, with layout, border, label font and CSS class
 * options. The selected value is kept in the base's SelectedItemDataName. The obsolete DataName
 * property and Read both forward to it, so data saved under a DataName key still loads.
 * IsBorderNeeded and HasTransparentBackground are inverted views of one field, and LabelAttributes
 * depends on UseFormFont.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Xml.Serialization;
using TorveNor.Design.Form;
using TorveNor.Design.Form.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
    public sealed class SilverRadioButtonList : ListBase<object>
    {
		private string checkBoxCssClass;
		private string itemTextCssClass;

		private bool isBorderNeeded = false;
		private bool isHorizontal = false;
		private bool useFormFont = false;
		private LabelAttributes labelAttributes = null;

		/// <summary>
		/// After the base load, a stored DataName value, if present, is copied into
		/// SelectedItemDataName. If the key is absent, SelectedItemDataName is left as it was.
		/// </summary>
		public override void Read(ReadStream stream)
		{
			base.Read ( stream );

			if ( stream.ContainsValue ( "DataName" ) )
			{
				SelectedItemDataName = stream.GetValue<string> ( "DataName" );
			}

		}

		/// <summary>
		/// The new modifier hides the base DataName instead of overriding it, so code holding a
		/// base-typed reference does not reach this forwarding property.
		/// </summary>
		[PropertyHidden]
		[Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
		public new string DataName 
		{
			get
			{
				return SelectedItemDataName;
			}
			set
			{
				SelectedItemDataName = value;
			}
		}

		[WritableValue]
        [PropertyHidden]
		public bool IsBorderNeeded {
			get { return isBorderNeeded; }
			set {
				isBorderNeeded = value;
				this.OnPropertyChanged ( "IsBorderNeeded" );
			}
		}

		[PropertyClassification(1, "Transparent Background", "View")]
		public bool HasTransparentBackground {
			// Inverse of isBorderNeeded: setting this to true stores false, so IsBorderNeeded then
			// reads false.
			get { return !isBorderNeeded; }
			set {
				isBorderNeeded = !value;
				this.OnPropertyChanged ( "HasTransperentBackground" );
			}
		}

		[WritableValue]
		[PropertyClassification(3, "Is Horizontal", "View")]
		public bool IsHorizontal
		{
			get { return isHorizontal; }
			set
			{
				isHorizontal = value;
				this.OnPropertyChanged("IsHorizontal");
			}
		}

		[WritableValue]
		[PropertyClassification ( 20, "Label Attributes", "View" )]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		[ClientOption]
		public LabelAttributes LabelAttributes
		{
			get
			{
				// GetLabelAttributes receives the field by ref, so it may replace the stored
				// attributes as well as choose a result from useFormFont.
				return GetLabelAttributes(useFormFont, ref labelAttributes);
			}
			set
			{
				labelAttributes = value;
				this.OnPropertyChanged("LabelAttributes");
			}
		}

		[WritableValue]
		[PropertyClassification ( 15, "Use Form Font", "View" )]
		public bool UseFormFont {
			get
			{
				return useFormFont;
			}
			set {
				// Passes LabelAttributes as an extra property name because the LabelAttributes
				// getter depends on useFormFont.
				this.ChangeProperty<bool>(ref this.useFormFont, value, "UseFormFont", "LabelAttributes" );
			}
		}

		/// <summary>
		/// A border setting separate from isBorderNeeded; this class does not link the two.
		/// </summary>
		private bool noBorder = true;

		[PropertyClassification(1, "No Border", "View", "Border")]
		[WritableValue]
		public bool NoBorder
		{
			get { return noBorder; }
			set
			{
				noBorder = value;
				base.OnPropertyChanged("NoBorder");
			}
		}

		private double borderThicknessValue = 1;

		[PropertyClassification(2, "Border Thickness", "View", "Border")]
		[PropertyHiddenByValue("NoBorder", true, true)]
		[WritableValue]
		public double BorderThicknessValue
		{
			get
			{
				return borderThicknessValue;
			}
			set
			{
				borderThicknessValue = value;
				base.OnPropertyChanged("BorderThicknessValue");
			}
		}

		[WritableValue]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(-5, "Container Css Class", "View")]
		public string ContainerCssClass
		{
			// Backed by the field named checkBoxCssClass.
			get { return checkBoxCssClass; }
			set
			{
				checkBoxCssClass = value;
				this.OnPropertyChanged("CheckBoxCssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(-5, "Item Text Css Class", "View")]
		public string ItemTextCssClass
		{
			get { return itemTextCssClass; }
			set
			{
				itemTextCssClass = value;
				OnPropertyChanged("ItemTextCssClass");
			}
		}
    }
}
