/*
 * Property-grid editor types that are mostly empty subclasses of LabeledEditorBase, StringEditor
 * or EditorBase and add nothing but their type. Several override LabelPlacement to put the label
 * on top or to hide it.
 */
namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public class ThemeSelector : LabeledEditorBase
    {
        public ThemeSelector()
        {
        }
    }

    public class ShortcutEditor : LabeledEditorBase
    {
        public ShortcutEditor()
        {
        }
    }

    public class PickApprovalLevelRuleEditor : LabeledEditorBase
    {
        public PickApprovalLevelRuleEditor()
        {
        }
    }

    /// <summary>
    /// Keeps StringEditor behavior under a distinct type.
    /// </summary>
    public class DigitsEditor : StringEditor
    {
        public DigitsEditor()
        {
        }
    }

    public class ArrayEditor : EditorBase
    {
        /// <summary>
        /// Top placement, which LinkArrayEditor inherits.
        /// </summary>
        public override PropertyEditorLabelPlacement LabelPlacement => PropertyEditorLabelPlacement.Top;
        public ArrayEditor()
        {
        }
    }

    public class GridPopupEditor : EditorBase
    {
        public GridPopupEditor() { }
    }

    public class TimeSpanEditor : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement => PropertyEditorLabelPlacement.Top;
        public TimeSpanEditor()
        {
        }
    }

    public class ApprovalChainEditor : EditorBase
    {
        public ApprovalChainEditor()
        {
        }
    }


    /// <summary>
    /// Inherits ArrayEditor's Top label placement.
    /// </summary>
    public class LinkArrayEditor : ArrayEditor
    {
        public LinkArrayEditor() { }
    }

    public class GroupsPickerEditor : EditorBase
    {
        public override PropertyEditorLabelPlacement LabelPlacement => PropertyEditorLabelPlacement.Top;
        public GroupsPickerEditor()
        {
        }
    }

    public class ChartSeriesEditor : EditorBase
    {
        /// <summary>
        /// None, so the series editor is shown without a label.
        /// </summary>
        public override PropertyEditorLabelPlacement LabelPlacement => PropertyEditorLabelPlacement.None;
        public ChartSeriesEditor()
        {
        }
    }

    public class EntityPickerEditor : LabeledEditorBase
    {
        /// <summary>
        /// Top placement, which SelectElementRegistrationEditor inherits.
        /// </summary>
        public override PropertyEditorLabelPlacement LabelPlacement => PropertyEditorLabelPlacement.Top;
        public EntityPickerEditor()
        {
        }
    }

    public class SelectElementRegistrationEditor : EntityPickerEditor
    {
        public SelectElementRegistrationEditor()
        {
        }
    }

    public class UpdateRuleDataTriggerEditor : EditorBase
    {
        /// <summary>
        /// None, so this trigger editor is shown without a label.
        /// </summary>
        public override PropertyEditorLabelPlacement LabelPlacement => PropertyEditorLabelPlacement.None;
        public UpdateRuleDataTriggerEditor()
        {
        }
    }
}
