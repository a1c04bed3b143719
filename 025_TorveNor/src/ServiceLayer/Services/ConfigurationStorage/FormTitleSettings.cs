/*
 * Settings for a form's title bar: height, title font, background color and buttons color. They
 * are serialized through both DataContract and Writable storage, and each is classified under the
 * Settings group. The constructor sets the defaults: font size 22 in Roboto with label color
 * #000000, a transparent background, #909090 for the buttons and a height of 72.
 * GetValidationIssues checks only Height.
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{

    [DataContract]
    [Writable]
    [ValidationRules]
    public class FormTitleSettings : IValidationSource
    {
        [DataMember]
        [WritableValue]
        [PropertyClassification(0, "Height", new string[] { "Settings" })]
        public int Height { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(3, "Title Font", new string[] { "Settings" })]
        public LabelAttributes Font { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(1, "Background Color", new string[] { "Settings" })]
        public DesignerColor Color { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(2, "Buttons Color", new string[] { "Settings" })]
        public DesignerColor ButtonsColor { get; set; }

        public FormTitleSettings()
        {
            Font = new LabelAttributes()
            {
                FontSize = 22,
                FontFamily = "Roboto",
                LabelColor = new DesignerColor()
                {
                    ColorName = "#000000"
                }
            };
            Color = DesignerColor.Transparent;
            ButtonsColor = new DesignerColor()
            {
                ColorName = "#909090"
            };
            Height = 72;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // A Height below 16 yields one Warning tied to the Height property; for example, 12
            // gives a warning and 16 gives none. An empty array means no issues.
            if (Height < 16) issues.Add(new ValidationIssue(this, "Minimum supported Height is 16px.", "", BreakLevel.Warning, "Height"));
            return issues.ToArray();
        }
    }
}
