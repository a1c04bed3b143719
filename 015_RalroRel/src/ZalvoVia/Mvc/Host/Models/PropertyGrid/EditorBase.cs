/*
 * Editor marker types that report where a property-grid label sits. EditorBase defaults to no
 * label with middle vertical alignment. LabeledEditorBase moves the label to Top, and individual
 * editors override the placement to Right, Top or None. A derived editor without its own override
 * inherits its parent's placement.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public class EditorBase
    {
        /// <summary>
        /// Placement None is kept by editors that derive directly from EditorBase without
        /// overriding, such as GridPopupEditor and ApprovalChainEditor.
        /// </summary>
        public virtual PropertyEditorLabelPlacement LabelPlacement
        {
            get
            {
                return PropertyEditorLabelPlacement.None;
            }
        }
        /// <summary>
        /// No type here overrides this, so every editor reports Middle.
        /// </summary>
        public virtual LabelVerticalAlignment LabelVerticalAlign
        {
            get
            {
                return LabelVerticalAlignment.Middle;
            }
        }
    }

    /// <summary>
    /// Every labeled editor gets Top unless it overrides this again.
    /// </summary>
    public abstract class LabeledEditorBase : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    /// <summary>
    /// Derives from EditorBase, not LabeledEditorBase, so it has no label.
    /// </summary>
    public class PropertyGridEmbeddedEditor : EditorBase
    {

    }

    public class StringEditor : LabeledEditorBase{}

    /// <summary>
    /// Right instead of the inherited Top; NullableBoolEditor does the same.
    /// </summary>
    public class BoolEditor : LabeledEditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Right; } }
    }

    public class ComboEditor : LabeledEditorBase{}

    public class DateEditor : LabeledEditorBase{}

    public class LongTextEditor : LabeledEditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    public class CheckListEditor : LabeledEditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    public class PasswordTextModeEditor : LabeledEditorBase{}

    public class NullableBoolEditor : LabeledEditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Right; } }
    }

    public class ReadOnlyEditor : LabeledEditorBase {}

    public class DateAndTimeEditor : LabeledEditorBase{}

    public class StringFormatEditor : LabeledEditorBase{}

    public class ImageInfoEditor : LabeledEditorBase{}

    public class RadioListEditor : LabeledEditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    public class ThemeSelector : LabeledEditorBase { }

    public class ShortcutEditor : LabeledEditorBase { }

    public class PickApprovalLevelRuleEditor : LabeledEditorBase {}

    /// <summary>
    /// Inherits Top through StringEditor.
    /// </summary>
    public class DigitsEditor : StringEditor {}

    /// <summary>
    /// Sets Top directly on EditorBase, and LinkArrayEditor inherits it.
    /// </summary>
    public class ArrayEditor : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    public class GridPopupEditor : EditorBase{}

    public class TimeSpanEditor : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    public class ApprovalChainEditor : EditorBase {}
    
    public class LinkArrayEditor : ArrayEditor
    {

    }

    public class GroupsPickerEditor : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    public class ChartSeriesEditor : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.None; } }
    }

    public class EntityPickerEditor : LabeledEditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Top; } }
    }

    /// <summary>
    /// Inherits Top from EntityPickerEditor.
    /// </summary>
    public class SelectElementRegistrationEditor : EntityPickerEditor
    {
        
    }

    public class UpdateRuleDataTriggerEditor : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.None; } }
    }
}
