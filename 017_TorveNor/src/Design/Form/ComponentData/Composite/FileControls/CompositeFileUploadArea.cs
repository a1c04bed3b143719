/*
 * Builds a file upload area designer component whose caption comes from either a fixed Label or,
 * when StaticLabel is false, a string taken from incoming data under LabelDataName. ConsumeData
 * and SetControlValue both route data to SetLabelValueFromFlow, which keeps the found text in
 * labelFromData. ControlValues and ClientData add that text back under LabelDataName after the
 * base values, InputData advertises it as a string input, and GetValidationIssues insists on
 * whichever source is active. Several inherited styling properties are hidden, and the width
 * properties collapse to fixed values while IsVerticalStack is true.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.FileControls;

public class CompositeFileUploadArea : SilverFileUploadArea, ICompositeControl
{
    public CompositeFileUploadArea()
    {
        // Only the names are set in this constructor, and no size is assigned.
        this.ComponentName = "File Upload Area";
        this.defaultComponentName = "File Upload Area";
    }

    /// <summary>
    /// This flag decides which caption source applies and is checked first by the lookup, the
    /// emitted pairs, InputData and validation. It starts as true through its field initializer.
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
    /// <summary>
    /// Each of these overrides forwards unchanged to the base and adds the PropertyHidden
    /// attribute. The button, clip and dialog CSS classes below follow the same pattern.
    /// </summary>
    [PropertyHidden]
    public override bool UseFormFont
    {
        get { return base.UseFormFont; }
        set { base.UseFormFont = value; }
    }

    [PropertyHidden]
    public override string ButtonCssClass
    {
        get { return base.ButtonCssClass; }
        set { base.ButtonCssClass = value; }
    }

    [PropertyHidden]
    public override string ClipCssClass
    {
        get { return base.ClipCssClass; }
        set { base.ClipCssClass = value; }
    }

    [PropertyHidden]
    public override string DialogHeaderClass
    {
        get { return base.DialogHeaderClass; }
        set{ base.DialogHeaderClass = value; }
    }
    [PropertyHidden]
    public override string DialogBodyClass
    {
        get { return base.DialogBodyClass; }
        set { base.DialogBodyClass = value; }
    }
    [PropertyHidden]
    public override string DialogFooterClass
    {
        get { return base.DialogFooterClass; }
        set { base.DialogFooterClass = value; }
    }

    [PropertyHidden]
    public override NorbeTix.UI.Utilities.LabelAttributes LabelAttributes
    {
        get { return base.LabelAttributes; }
        set { base.LabelAttributes = value; }
    }

    [PropertyHiddenByValue("IsVerticalStack", true, true)]
    [ClientOption]
    [PropertyClassification(20, "Height", new[] { "Size and Tabs" })]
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
        // The getter returns 1 in a vertical stack while the setter still forwards to the base.
        // Once IsVerticalStack is false, the base width is read again.
        get { return IsVerticalStack ? 1 : base.RequestedWidth; }
        set { base.RequestedWidth = value; }
    }

    [ClientOption]
    [PropertyHiddenByValue("SetMaxSize", true, false)]
    [PropertyClassification(10, "Maximum Width", new[] { "Size and Tabs", "Maximum" })]
    [WritableValue]
    [PropertyHiddenByValue("IsVerticalStack", true, true)]
    public override double RequestedMaxWidth
    {
        // In a vertical stack the maximum width reads as positive infinity and the minimum below
        // reads as 0, so only the width of 1 is reported.
        get { return IsVerticalStack ? double.PositiveInfinity : base.RequestedMaxWidth; }
        set { base.RequestedMaxWidth = value; }
    }

    [ClientOption]
    [PropertyHiddenByValue("SetMinSize", true, false)]
    [PropertyClassification(10, "Minimum Width", new[] { "Size and Tabs", "Minimum" })]
    [WritableValue]
    [PropertyHiddenByValue("IsVerticalStack", true, true)]
    public override double RequestedMinWidth
    {
        get { return IsVerticalStack ? 0 : base.RequestedMinWidth; }
        set { base.RequestedMinWidth = value; }
    }

    [ClientOption]
    [PropertyHiddenByValue("SetMaxSize", true, false)]
    [PropertyClassification(20, "Maximum Height", new[] { "Size and Tabs", "Maximum" })]
    [WritableValue]
    public override double RequestedMaxHeight
    {
        get { return base.RequestedMaxHeight; }
        set
        {
            // The new maximum is stored in the base and is then also passed to
            // SetControlRequestedHeight.
            base.RequestedMaxHeight = value;
            this.SetControlRequestedHeight(value);
        }
    }

    public object ConsumeDataReturnValue { get; set; }

    /// <summary>
    /// Incoming flow data is used only to refresh the data-driven caption.
    /// </summary>
    public void ConsumeData(IDictionary<string, object> data)
    {
        SetLabelValueFromFlow(data);
    }

    /// <summary>
    /// An update happens only for a data-driven label with a set name whose key is present, and a
    /// missing key leaves the last labelFromData as it was. Non-string values become null via the
    /// as cast: {"Caption": 42} stores null for LabelDataName "Caption".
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
    /// The base value is set first, and then the same dictionary is searched for the caption text.
    /// </summary>
    public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
    {
        base.SetControlValue(dataDictionary);
        SetLabelValueFromFlow(dataDictionary);
    }

    public override DataPair[] ControlValues
    {
        // With StaticLabel false and LabelDataName "Caption", a base list of two pairs becomes
        // three, ending with ("Caption", labelFromData). In any other case the base list comes
        // back as it is.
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

    public DataDescription[] InputData
    {
        // Either nothing or exactly one string description named by LabelDataName is returned,
        // following the same condition as the emitted pairs.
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
    /// Base issues come first, followed by at most one fatal issue. A static label needs Label, and
    /// a data-driven label needs LabelDataName, while the other field may stay empty.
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
    /// Every read creates a new single-element array with the current DataName.
    /// </summary>
    [PropertyHidden]
    [ClientOption]
    public string[] ServerDataKeys => new[] { DataName };

    public override string FromFormRuleDataName(string dataName)
    {
        // "Composite Label" is translated to the current LabelDataName, and all other names use
        // the base mapping.
        if (dataName == "Composite Label") { return this.LabelDataName; }

        return base.FromFormRuleDataName(dataName);
    }
    public override string ToFormRuleDataName(string dataName)
    {
        // This check ignores StaticLabel and precedes the base mapping, so any name equal to
        // LabelDataName becomes "Composite Label".
        if (dataName == this.LabelDataName) { return "Composite Label"; }

        return base.ToFormRuleDataName(dataName);
    }

    public override void SetQuickEditValue(string value)
    {
        // Setting DataName before calling the helper lets the helper work with the updated name.
        this.DataName = value;
        CompositeControlHelper.SetQuickEditValue(this, value);
    }

    public override bool CanGenerateLabel => false;

    public override string EditorWatermark => "Set Data Name And Label";

    [PropertyHidden]
    public override DataPair[] ClientData
    {
        // The label pair is appended after the base client data, and a null base value is
        // tolerated, which yields only the label pair or an empty array.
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

        // Writes go straight to the base, so a later read returns those pairs plus the label pair
        // when it applies.
        set
        {
            base.ClientData = value;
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

    [WritableValue]
    [PropertyClassification(2, "Link Css Class", new[] { "View", "Css Classes" })]
    [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
    [ClientOption]
    public string LinkCssClass
    {
        // The setter stores the class and raises a change notification named "LinkCssClass".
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
    /// Caption text from the most recent successful lookup stays in place until another lookup
    /// replaces it.
    /// </summary>
    private string labelFromData;
    private string linkCssClass;

    /// <summary>
    /// A new instance starts with a fixed caption, so validation asks for Label until StaticLabel
    /// is turned off.
    /// </summary>
    private bool staticLabel = true;
}
