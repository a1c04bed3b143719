/*
 * Holds one grouping level's export styling as editable, serializable properties. Each colour is
 * paired with a Use flag, and the colour's editor visibility is bound to that flag through
 * PropertyHiddenByValue; GetSeparatorColor applies the same pairing when turning the separator
 * into a DesignerColor. The constructor supplies the only non-zero defaults, and everything else
 * starts false, zero or null.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Theme;

namespace TorveNor.Design.Report.OutputTemplate
{
    /// <summary>
    /// How the header rows of one grouping level are written to an Excel export: font, colours,
    /// indentation and separator line, and whether the level's subtotals are written. Colours are
    /// HTML colour strings.
    /// </summary>
    [Writable]
    [DataContract]
    public class GroupLevelFormat
    {
        public GroupLevelFormat()
        {
            // New levels write their subtotals unless this is turned off; bold and every colour
            // flag start false and every colour null.
            this.FontSize = 12;
            this.IndentationLevel = 20;
            this.IncludeSubtotals = true;
        }

        /// <summary>
        /// Set from the position of the format in the template's list.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public int Level { get; set; }

        [WritableValue]
        [DataMember]
        [PropertyClassification(0, "Font Size", new[] { "Settings" })]
        public int FontSize { get; set; }

        [WritableValue]
        [DataMember]
        [PropertyClassification(1, "Indentation", new[] { "Settings" })]
        public int IndentationLevel { get; set; }

        [WritableValue]
        [DataMember]
        [PropertyClassification(2, "Bold", new[] { "Settings" })]
        public bool IsBold { get; set; }

        [WritableValue]
        [DataMember]
        [PropertyClassification(3, "Include Subtotals", new[] { "Settings" })]
        public bool IncludeSubtotals { get; set; }

        [WritableValue]
        [DataMember]
        [PropertyClassification(4, "Define Text Color", new[] { "Colors" })]
        public bool UseForegroundColor { get; set; }

        /// <summary>
        /// Only meaningful while UseForegroundColor is true; clearing the flag does not clear the
        /// string, so setting the flag again brings the earlier colour back.
        /// </summary>
        [WritableValue]
        [DataMember]
        [ColorPickerEditor(true, true)]
        [PropertyHiddenByValue("UseForegroundColor", true)]
        [PropertyClassification(5, "Text Color", new[] { "Colors" })]
        public string ForegroundColor { get; set; }

        [WritableValue]
        [DataMember]
        [PropertyClassification(6, "Define Background Color", new[] { "Colors" })]
        public bool UseBackgroundColor { get; set; }

        [WritableValue]
        [DataMember]
        [ColorPickerEditor(true, true)]
        [PropertyHiddenByValue("UseBackgroundColor", true)]
        [PropertyClassification(7, "Background Color", new[] { "Colors" })]
        public string BackgroundColor { get; set; }

        /// <summary>
        /// This flag and SeparatorColor decide together whether GetSeparatorColor returns a colour
        /// at all.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Define Separator Color", new[] { "Colors" })]
        public bool UseSeparatorColor { get; set; }

        [WritableValue]
        [DataMember]
        [ColorPickerEditor(true, true)]
        [PropertyHiddenByValue("UseSeparatorColor", true)]
        [PropertyClassification(9, "Separator Color", new[] { "Colors" })]
        public string SeparatorColor { get; set; }

        [WritableValue]
        [DataMember]
        [PropertyClassification(10, "Define Summary Colors", new[] { "Colors" })]
        public bool UseSummaryForegroundColor { get; set; }

        [WritableValue]
        [DataMember]
        [ColorPickerEditor(true, true)]
        [PropertyHiddenByValue("UseSummaryForegroundColor", true)]
        [PropertyClassification(11, "Summary Text Color", new[] { "Colors" })]
        public string SummaryForegroundColor { get; set; }

        /// <summary>
        /// Bound to the same UseSummaryForegroundColor flag as the summary text colour, so both
        /// summary colours are switched on and off together.
        /// </summary>
        [WritableValue]
        [DataMember]
        [ColorPickerEditor(true, true)]
        [PropertyHiddenByValue("UseSummaryForegroundColor", true)]
        [PropertyClassification(12, "Summary Background Color", new[] { "Colors" })]
        public string SummaryBackgroundColor { get; set; }

        /// <summary>
        /// The separator as a solid colour; null when no separator is defined.
        /// </summary>
        public DesignerColor GetSeparatorColor()
        {
            // Both the flag and a colour string are needed; a flag that is set with no colour
            // still yields null.
            if (!this.UseSeparatorColor || this.SeparatorColor == null)
                return null;
            return new DesignerColor
            {
                Type = ThemeGradientType.SolidColor,
                ColorName = this.SeparatorColor
            };
        }

        public override string ToString()
        {
            // Level is zero-based, so the first level shows as "Level 1".
            return string.Format("Level {0}", this.Level + 1);
        }
    }
}
