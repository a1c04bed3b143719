/*
 * Writable, serializable settings for a form title bar: height, title font, background color and
 * buttons color. Each is tagged with a PropertyClassification index and label under Settings. The
 * constructor sets the defaults, and GetValidationIssues warns when the height is under 16.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using System.Collections.Generic;
using Design.ConfigurationStorage.Attributes;
using Design.Form;
using Design.Form.ComponentData;
using Design.Properties;
using ServiceLayer.Utilities;
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;

[Writable]
[DataContract]
[ValidationRules]
public class FormTitleSettings : IValidationSource
{
    [DataMember]
    [WritableValue]
    [PropertyClassification(0, "Height", new []{  "Settings" })]
    public int Height { get; set; }

    [DataMember]
    [WritableValue]
    [PropertyClassification(3, "Title Font", new[] { "Settings" })]
    public LabelAttributes Font { get; set; }

    [DataMember]
    [WritableValue]
    [PropertyClassification(1, "Background Color", new []{  "Settings" })]
    public DesignerColor Color { get; set; }

    [DataMember]
    [WritableValue]
    [PropertyClassification(2, "Buttons Color", new[] { "Settings" })]
    public DesignerColor ButtonsColor { get; set; }

    public FormTitleSettings()
    {
        // Defaults are a black Nunito title font of size 22, a transparent background, grey
        // buttons and a height of 72, which passes the minimum check.
        Font = new LabelAttributes
        {
            FontSize = 22,
            FontFamily = "Nunito",
            LabelColor = new DesignerColor
            {
                ColorName = "#000000"
            }
        };
        Color = DesignerColor.Transparent;
        ButtonsColor = new DesignerColor
        {
            ColorName = "#909090"
        };
        Height = 72;
    }
        
    public ValidationIssue[] GetValidationIssues()
    {
        List<ValidationIssue> issues = new List<ValidationIssue>();

        // Any height below 16, including zero and negatives, raises a warning rather than an
        // error, so 15 is flagged and 16 passes. The issue names the Height property.
        if (Height < 16)
        {
            issues.Add(new ValidationIssue(this, "Minimum supported Height is 16px.", string.Empty, BreakLevel.Warning, nameof(Height)));
        }
            
        return issues.ToArray();
    }
}
