/*
 * A button styled as a link, with the text behaviour inherited from ButtonBaseLookAndFeelProvider.
 * It adds underline, horizontal and vertical alignment settings, and each setter raises a change
 * notification. Its caption falls back to "Link".
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.Button
{
    [Writable]
    [ClientOptionProvider]
    public class LinkLookAndFeelProvider : ButtonBaseLookAndFeelProvider
    {
        public const string NAME = "Link";

        [PropertyHidden]
        public override string DefaultText => NAME;

        /// <summary>
        /// New links start left-aligned and vertically centred.
        /// </summary>
        LabelAlignment alignment = LabelAlignment.Left;
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

        /// <summary>
        /// Not initialised, so it starts at the default value of ShowUnderlineOptions.
        /// </summary>
        ShowUnderlineOptions showUnderline;

        public LinkLookAndFeelProvider() : base()
        {
        }

        /// <summary>
        /// Setters here only store the value and notify; none of them affects the other settings.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Show Underline", new[] { "Look And Feel" })]
        public ShowUnderlineOptions ShowUnderline
        {
            get
            {
                return showUnderline;
            }
            set
            {
                showUnderline = value;
                OnPropertyChanged(nameof(ShowUnderline));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Alignment", new[] { "Look And Feel" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
                OnPropertyChanged(nameof(LabelAlignment));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Vertical Alignment", new[] { "Look And Feel" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged(nameof(LabelVerticalAlignment));
            }
        }
    }
}
