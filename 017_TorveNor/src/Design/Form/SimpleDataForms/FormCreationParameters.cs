/*
 * Holds the settings used to generate a simple data form: target folder and name, layout style,
 * output flags, outcome button names, padding and input data name. The property attributes order
 * these settings for a property editor, split into "Setup" and "Setup - Padding" groups. Defaults
 * are a single "Ok" outcome with no cancel outcome, 50 pixels of padding on each side, and an
 * input data name of "input".
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Form.SimpleDataForms
{
    public class FormCreationParameters
    {
        /// <summary>
        /// Both are set by the constructor; the folder is hidden from the editor and the name must
        /// not be empty.
        /// </summary>
        string folderId, formName;

        FormLayout layoutStyle;

        bool outputOnly, outputsOptional;
        /// <summary>
        /// Null by default. When blank, FormCreationUtility creates only the done button.
        /// </summary>
        string cancelOutcomeName;
        /// <summary>
        /// Also used as the only outcome on which generated controls are marked required or
        /// optional.
        /// </summary>
        string doneOutcomeName = "Ok";
        string inputDataName = "input";
        /// <summary>
        /// Pixels. Canvas layouts use it as the left offset; grid layouts use it as the width of a
        /// fixed first column.
        /// </summary>
        int padLeft = 50;
        /// <summary>
        /// Pixels. Canvas layouts use it as the first row's top; grid layouts use it as the height
        /// of a fixed first row.
        /// </summary>
        int padTop = 50;

        public FormCreationParameters(string folderId, string formName)
        {
            this.folderId = folderId;
            this.formName = formName;
        }

        [PropertyHidden]
        public string FolderId
        {
            get => this.folderId;
            set => this.folderId = value;
        }

        [EmptyStringRule]
        [PropertyClassification(0, "Form Name", "Setup")]
        public string FormName
        {
            get => this.formName;
            set => this.formName = value;
        }

        [PropertyClassification(1, "Layout Style", "Setup")]
        public FormLayout LayoutStyle
        {
            get => this.layoutStyle;
            set => this.layoutStyle = value;
        }

        /// <summary>
        /// Written into each generated control's OutputOnly member when the control has one.
        /// </summary>
        [PropertyClassification(2, "Output Only", "Setup")]
        public bool OutputOnly
        {
            get => this.outputOnly;
            set => this.outputOnly = value;
        }

        [PropertyClassification(3, "Outputs Optional", "Setup")]
        public bool OutputsOptional
        {
            // True marks controls optional on the done outcome; false marks them required on it.
            get => this.outputsOptional;
            set => this.outputsOptional = value;
        }

        [EmptyStringRule]
        [PropertyClassification(4, "Done Outcome Name", "Setup")]
        public string DoneOutcomeName
        {
            get => this.doneOutcomeName;
            set => this.doneOutcomeName = value;
        }

        [PropertyClassification(5, "Cancel Outcome Name", "Setup")]
        public string CancelOutcomeName
        {
            get => this.cancelOutcomeName;
            set => this.cancelOutcomeName = value;
        }

        [PropertyClassification(5, "Pad Left", "Setup - Padding")]
        public int PadLeft
        {
            get => this.padLeft;
            set => this.padLeft = value;
        }

        [PropertyClassification(5, "Pad Top", "Setup - Padding")]
        public int PadTop
        {
            get => this.padTop;
            set => this.padTop = value;
        }

        [EmptyStringRule]
        [PropertyClassification(5, "Input Data Name", "Setup")]
        public string InputDataName
        {
            get => this.inputDataName;
            set => this.inputDataName = value;
        }
    }
}
