/*
 * Holds the font settings for a flow label and renders them as a CSS font shorthand string. The
 * values are persisted through the data-contract and writable attributes and edited in property
 * grids. The internal copy constructor duplicates every stored setting, and Equals compares those
 * same six values.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;
using System;
using System.Linq;
using System.Text;

namespace TorveNor.Design.Flow
{
	[DataContract]
    [Writable]
	public class FlowLabelAttributes
	{
		public FlowLabelAttributes()
		{
		}

		internal FlowLabelAttributes(FlowLabelAttributes attrs)
		{
			FontFamily = attrs.FontFamily;
			FontSize = attrs.FontSize;
			IsBold = attrs.IsBold;
			IsItalic = attrs.IsItalic;
			IsSmallCaps = attrs.IsSmallCaps;
			LabelColor = attrs.LabelColor;
		}

		[DataMember]
		[WritableValue]
		[PropertyClassification(00000020, "Font Family", "Attributes")]
		[SelectStringEditor("AllFonts", SelectStringEditorType.DropdownList,true)]
		public string FontFamily { get; set; } = "Default";

		[DataMember]
		[WritableValue]
		[PropertyClassification(00000030, "Font Size", "Attributes")]
		public Int32 FontSize { get; set; } = 13;

		[DataMember]
		[WritableValue]
		[PropertyClassification(00000070, "Label Color", "Attributes")]
		public DesignerColor LabelColor { get; set; }

		[PropertyHidden]
		public string[] AllFonts
		{
			get
			{
				// A new array is built on each read, so callers can change it without affecting
				// later reads.
				return new string[]
				{ "Default", "Arial", "Arial Black", "Comic Sans MS", "Courier New",
				"Georgia", "Times New Roman", "Trebuchet MS", "Verdana" };
			}
		}

		[DataMember]
		[WritableValue]
		[PropertyClassification(40, "Bold", "Attributes")]
		public Boolean IsBold { get; set; }

		[DataMember]
		[WritableValue]
		[PropertyClassification(50, "Italic", "Attributes")]
		public Boolean IsItalic { get; set; }

		[DataMember]
		[WritableValue]
		[PropertyClassification(70, "Small Caps", "Attributes")]
		public Boolean IsSmallCaps { get; set; }

		public override string ToString()
		{
			var sb = new StringBuilder();
			// The order is style, variant, weight, size, then family, which is the order CSS font
			// shorthand expects.
			if (IsItalic)
				sb.Append("italic ");

			if (IsSmallCaps)
				sb.Append("small-caps ");

			if (IsBold)
				sb.Append("bold ");

			// Sizes below 1 are clamped; for example, FontSize 0 with IsBold and family "Default"
			// renders "bold 1px sans-serif".
			sb.AppendFormat("{0}px ", Math.Max(1, FontSize));
			sb.Append(string.IsNullOrWhiteSpace(FontFamily) || FontFamily == "Default" ? "sans-serif" : FontFamily);

			return sb.ToString();
		}

		public override bool Equals(object obj)
		{
			var other = obj as FlowLabelAttributes;
			if (other == null)
				return false;

			return other.FontFamily == FontFamily &&
						 other.FontSize == FontSize &&
						 other.IsBold == IsBold &&
						 other.IsItalic == IsItalic &&
						 other.IsSmallCaps == IsSmallCaps &&
						 Object.Equals(other.LabelColor, LabelColor);
		}
	}
}
