/*
 * Builds a file upload designer component whose caption is either a fixed Label or a text value
 * read at run time from the data entry named by LabelDataName, chosen by StaticLabel, which starts
 * as true. Incoming data reaches the caption through ConsumeData and SetControlValue, which both
 * call SetLabelValueFromFlow to store the looked-up text in labelFromData. ControlValues and
 * ClientData then append that stored text under LabelDataName to the base values, and InputData
 * declares it as a string input. Validation, form rule name mapping and width overrides for
 * vertical stacks complete the label and layout behavior on top of the base upload control.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.FileControls;

public class CompositeFileUpload : SilverFileUpload, ICompositeControl
{
    public CompositeFileUpload()
    {
        // Starting size for a new instance is 200 wide by 75 high, passed through the
        // RequestedWidth and RequestedHeight overrides below to the base.
        RequestedWidth = 200;
        RequestedHeight = 75;
        ComponentName = "File Upload";
        this.defaultComponentName = "File Upload";
    }

    /// <summary>
    /// True means the caption is the fixed Label, and false means it is the text found under
    /// LabelDataName. The lookup, the output pairs, the input description and validation all check
    /// this flag first.
    /// </summary>
    [PropertyClassification(0, "Static Input", new[] { "Label Properties" })]
    [WritableValue]
    [ClientOption]
    public bool StaticLabel
    {
        get { return this.staticLabel; }
        set
        {
            this.ChangeProperty(ref this.staticLabel, value, "StaticLabel");
        }
    }

    [PropertyHidden]
    public override bool UseFullSize
    {
        get { return base.UseFullSize; }
        set { base.UseFullSize = value; }
    }

    [ClientOption]
    [WritableValue]
    [PropertyClassification(1, "Label", new[] { "Label Properties" })]
    [PropertyHiddenByValue("StaticLabel", true)]
    [TranslateValue]
    public virtual string Label
    {
        get { return this.label; }
        set
        {
            this.label = value;
            OnPropertyChanged("Label");
        }
    }

    [ClientOption]
    [WritableValue]
    [PropertyClassification(1, "Label DataName", new[] { "Label Properties" })]
    [PropertyHiddenByValue("StaticLabel", false)]
    public virtual string LabelDataName
    {
        get { return this.labelDataName; }
        set
        {
            this.labelDataName = value;
            OnPropertyChanged("LabelDataName");
        }
    }

    [PropertyHidden]
    public override bool UseFormFont
    {
        get { return base.UseFormFont; }
        set { base.UseFormFont = value; }
    }
    [PropertyHidden]
    public override NorbeTix.UI.Utilities.LabelAttributes LabelAttributes
    {
        get { return base.LabelAttributes; }
        set { base.LabelAttributes = value; }
    }


    public object ConsumeDataReturnValue { get; set; }

    /// <summary>
    /// Flow data only refreshes the data-driven label here, and ConsumeDataReturnValue is left
    /// untouched.
    /// </summary>
    public void ConsumeData(IDictionary<string, object> data)
    {
        SetLabelValueFromFlow(data);
    }

    /// <summary>
    /// Text is copied out only when the label is data-driven, LabelDataName is set and the key
    /// exists, and an absent key keeps the earlier labelFromData. With LabelDataName "Title", the
    /// entry {"Title": "Invoice"} stores "Invoice", while {"Title": 5} stores null through the as
    /// cast.
    /// </summary>
    private void SetLabelValueFromFlow(IDictionary<string, object> data)
    {
        if (!this.StaticLabel
            && (string.IsNullOrEmpty(this.LabelDataName) == false)
            && data.ContainsKey(this.LabelDataName))
        {
            this.labelFromData = data[this.labelDataName] as string;
        }
    }

    /// <summary>
    /// The base control takes its own value first, then the same dictionary feeds the label lookup,
    /// so one form data load fills both.
    /// </summary>
    public override void SetControlValue(FormDataDictionary dataDictionary)
    {
        base.SetControlValue(dataDictionary);
        SetLabelValueFromFlow(dataDictionary);
    }

    /// <summary>
    /// Base values come first and the label pair comes last. With a static label or a blank
    /// LabelDataName the result equals the base values, and the pair's value is null until a lookup
    /// has stored text.
    /// </summary>
    public override DataPair[] ControlValues
    {
        get
        {
            List<DataPair> pairs = new List<DataPair>();
            pairs.AddRange(base.ControlValues);
            if (!this.StaticLabel
                && (string.IsNullOrEmpty(this.LabelDataName) == false))
            {
                pairs.Add(new DataPair(this.labelDataName, this.labelFromData));
            }
            return pairs.ToArray<DataPair>();
        }
    }

    /// <summary>
    /// Holds the single string input requested from the flow, named by LabelDataName, or is empty
    /// when the label is static or the name is blank.
    /// </summary>
    public DataDescription[] InputData
    {
        get
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            if (!this.StaticLabel
                && (string.IsNullOrEmpty(this.LabelDataName) == false))
            {
                dataDescriptions.Add(new DataDescription(typeof(string), this.LabelDataName));
            }
            return dataDescriptions.ToArray<DataDescription>();
        }
    }

    /// <summary>
    /// One fatal issue is added for whichever label source is active and empty: Label when
    /// StaticLabel is true, otherwise LabelDataName. The inactive source is not checked.
    /// </summary>
    public override ValidationIssue[] GetValidationIssues()
    {
        List<ValidationIssue> issues = new List<ValidationIssue>();
        issues.AddRange(base.GetValidationIssues());

        if (this.StaticLabel)
        {
            if (string.IsNullOrEmpty(this.Label))
            {
                issues.Add(new ValidationIssue(this.Label, "Please Provide Label", null, BreakLevel.Fatal, "Label"));
            }
        }
        else if (string.IsNullOrEmpty(this.LabelDataName))
        {
            issues.Add(new ValidationIssue(this.LabelDataName, "Please Provide Label Data Name", null, BreakLevel.Fatal, "LabelDataName"));
        }

        return issues.ToArray();
    }

    /// <summary>
    /// Each read builds a new one-element array holding the current DataName.
    /// </summary>
    [PropertyHidden]
    [ClientOption]
    public string[] ServerDataKeys => new[] { DataName };

    public override string FromFormRuleDataName(string dataName)
    {
        // The fixed rule name "Composite Label" stands for whatever LabelDataName holds now, and
        // every other name goes to the base mapping.
        if (dataName == "Composite Label") { return this.LabelDataName; }

        return base.FromFormRuleDataName(dataName);
    }
    public override string ToFormRuleDataName(string dataName)
    {
        // This match runs whether or not StaticLabel is set and ahead of the base mapping, so a
        // name equal to LabelDataName always comes back as "Composite Label".
        if (dataName == this.LabelDataName) { return "Composite Label"; }
        return base.ToFormRuleDataName(dataName);
    }

    public override void SetQuickEditValue(string value)
    {
        // DataName is assigned before the helper runs, so the helper already sees the new name.
        this.DataName = value;
        CompositeControlHelper.SetQuickEditValue(this, value);
    }

    public override bool CanGenerateLabel => false;

    public override string EditorWatermark => "Set Data Name And Label";

    [PropertyHidden]
    public override DataPair[] ClientData
    {
        // This gives the same label pair as ControlValues, but a null base ClientData is tolerated
        // and yields just the label pair or an empty array.
        get
        {
            List<DataPair> dataPairs = new List<DataPair>();

            if (base.ClientData != null)
            {
                dataPairs.AddRange(base.ClientData);
            }

            // add the label value
            if (!this.StaticLabel
                && (string.IsNullOrEmpty(this.LabelDataName) == false))
            {
                dataPairs.Add(new DataPair(this.labelDataName, this.labelFromData));
            }

            return dataPairs.ToArray();

        }

        set
        {
            base.ClientData = value;
        }
    }

    [PropertyHiddenByValue("IsVerticalStack", true, true)]
    [ClientOption]
    [PropertyClassification(20, "Height", new[]{"Size and Tabs"})]
    [WritableValue]
    public override double RequestedHeight
    {
        get { return base.RequestedHeight; }
        set { base.RequestedHeight = value; }
    }

    [ClientOption]
    [PropertyClassification(10, "Width", new[] { "Size and Tabs" })]
    [WritableValue]
    [PropertyHiddenByValue("IsVerticalStack", true, true)]
    public override double RequestedWidth
    {
        // Inside a vertical stack the width reads as 1 whatever was set, and the setter still
        // passes values to the base, whose width is returned again once IsVerticalStack is false.
        get { return IsVerticalStack ? 1 : base.RequestedWidth; }
        set { base.RequestedWidth = value; }
    }

    [ClientOption]
    [PropertyHiddenByValue("SetMaxSize",true, false)]
    [PropertyClassification(10, "Maximum Width", new[] { "Size and Tabs", "Maximum" })]
    [WritableValue]
    [PropertyHiddenByValue("IsVerticalStack", true, true)]
    public override double RequestedMaxWidth
    {
        // A vertical stack also reads as having no maximum width, and the next property reads its
        // minimum as 0.
        get { return IsVerticalStack ? double.PositiveInfinity : base.RequestedMaxWidth; }
        set { base.RequestedMaxWidth = value; }
    }

    [ClientOption]
    [PropertyHiddenByValue("SetMinSize", true, false)]
    [PropertyClassification(10, "Minimum Width", new[]{"Size and Tabs", "Minimum"})]
    [WritableValue]
    [PropertyHiddenByValue("IsVerticalStack", true, true)]
    public override double RequestedMinWidth
    {
        get { return IsVerticalStack ? 0 : base.RequestedMinWidth; }
        set { base.RequestedMinWidth = value; }
    }

    [ClientOption]
    [PropertyHiddenByValue("SetMaxSize", true, false)]
    [PropertyClassification(20, "Maximum Height", new[]{"Size and Tabs", "Maximum"})]
    [WritableValue]
    public override double RequestedMaxHeight
    {
        get { return base.RequestedMaxHeight; }
        set
        {
            base.RequestedMaxHeight = value;
            // Besides storing the maximum in the base, the same value is handed to
            // SetControlRequestedHeight.
            this.SetControlRequestedHeight(value);
        }
    }

    [ClientOption]
    [WritableValue]
    [PropertyClassification(1, "Label Css Class", new[] { "View", "Css Classes" })]
    [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
    public override string LabelCssClass
    {
        get { return base.LabelCssClass; }
        set { base.LabelCssClass = value; }
    }

    [ClientOption]
    [WritableValue]
    [PropertyClassification(2, "Link Css Class", new[] { "View", "Css Classes" })]
    [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
    [PropertyHiddenByValue("ButtonType", FileUploadButtonType.Link)]
    public string LinkCssClass
    {
        get => this.linkCssClass;
        set
        {
            this.linkCssClass = value;
            OnPropertyChanged("LinkCssClass");
        }
    }

    private string label;
    private string labelDataName;
    /// <summary>
    /// Holds the last label text read from data, which persists between lookups and is what
    /// ControlValues and ClientData emit.
    /// </summary>
    private string labelFromData;
    private string linkCssClass;

    /// <summary>
    /// Defaults to true, so a new control starts with a fixed label that GetValidationIssues
    /// requires to be non-empty.
    /// </summary>
    private bool staticLabel = true;
}
