/*
 * Holds the design-time settings of a signature pad: whether the clear and undo buttons show, the
 * background mode and colour, the border width and colour, and a CSS class. Most setters store the
 * value and then call OnPropertyChanged with the property's own name. TransparentBackground has no
 * field of its own and reads and writes backgroundType, so the two always agree. BorderWidth is
 * the only setter that checks its input, turning unusable numbers into 0.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;
using System;

namespace Welnotec.Components
{
    public sealed class SignaturePad : DataContentBase<object, SignaturePadInfo>
    {
        /// <summary>
        /// This override and the StaticInput override below only attach different attributes, and
        /// get and set pass straight through to the base members.
        /// </summary>
        [WritableValue, PropertyHidden]
        public override SignaturePadInfo DefaultValue { get => base.DefaultValue; set => base.DefaultValue = value; }

        [PropertyHidden]
        public override bool StaticInput { get => base.StaticInput; set => base.StaticInput = value; }
        
        [ClientOption]
        [WritableValue, PropertyClassification(22, "Show Clear Button", new string[] { "Common Properties" })]
        public bool ShowClearBtn { get => showClearBtn; set { showClearBtn = value; OnPropertyChanged("ShowClearBtn"); } } bool showClearBtn;
        
        [ClientOption]
        [WritableValue, PropertyClassification(22, "Show Undo Button", new string[] { "Common Properties" })]
        public bool ShowUndoBtn { get => showUndoBtn; set { showUndoBtn = value; OnPropertyChanged("ShowUndoBtn"); } } bool showUndoBtn;

        [ClientOption]
        [PropertyClassification(0, "Background type", new string[] { "View" })]
        [WritableValue]
        public SignaturePadBackgroundType BackgroundType { get => backgroundType; set { backgroundType = value; OnPropertyChanged("BackgroundType"); } } SignaturePadBackgroundType backgroundType = SignaturePadBackgroundType.Color;
        
        [ClientOption]
        [PropertyHidden]
        public bool TransparentBackground {
            // This is a view of backgroundType: it is true exactly when the background type is
            // Transparent.
            get => backgroundType == SignaturePadBackgroundType.Transparent;
            // Setting true selects Transparent. Setting false goes back to Color only when the
            // type is Transparent now, so any other type is left as it is. The setter writes the
            // field directly, not through BackgroundType, so OnPropertyChanged is not called here.
            set {
                if (value) 
                    backgroundType = SignaturePadBackgroundType.Transparent;
                else if (backgroundType == SignaturePadBackgroundType.Transparent) 
                    backgroundType = SignaturePadBackgroundType.Color;
            }
        }

        [ClientOption]
        [PropertyClassification(100, "Background color", new string[] { "View" })]
        [PropertyHiddenByValue("BackgroundType", SignaturePadBackgroundType.Color, false)]
        [PropertyEditor("Silverdark.Editors.ColorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [WritableValue]
        public DesignerColor BackgroundColor { get => backgroundColor; set { backgroundColor = value; OnPropertyChanged("BackgroundColor"); } }
        DesignerColor backgroundColor = new DesignerColor { ColorName = "#FFFFFF" };

        [ClientOption]
        [PropertyClassification(150, "Border width", new string[] { "View" })]
        [WritableValue]
        public double BorderWidth { get => borderWidth; set { if (borderWidth == value) return; borderWidth = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value; OnPropertyChanged("BorderWidth"); } }
        /// <summary>
        /// The border starts at width 1. This is also the value that BorderColor's attribute
        /// compares against 0.
        /// </summary>
        double borderWidth = 1d;

        [ClientOption]
        [PropertyClassification(200, "Border color", new string[] { "View" })]
        [PropertyHiddenByValue("BorderWidth", 0d, true)]
        [PropertyEditor("Silverdark.Editors.ColorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [WritableValue]
        public DesignerColor BorderColor { get => borderColor; set { borderColor = value; OnPropertyChanged("BorderColor"); } }
        DesignerColor borderColor = new DesignerColor { ColorName = "#C2C2C2" };

        string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass { get => cssClass; set { cssClass = value; OnPropertyChanged("CssClass"); } }
    }
}
