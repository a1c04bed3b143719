/*
 * Defines a sealed form component that edits an ApprovalChainEntityDto. It exposes
 * designer-settable switches for the name, rules and expiration, plus six CSS class names for its
 * dropdown, approval list, add button and advanced link. Every property is backed by a field, and
 * each setter stores the value before raising OnPropertyChanged with the property's own name, so
 * the new value is already readable when the notification fires. Two inherited properties are
 * overridden only to change their attributes.
 */
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Approvals;
using EditorType = TorveNor.Design.ConfigurationStorage.Attributes.EditorTypeAttribute.EditorType;

namespace Welnotec.Components
{
    public sealed class ApprovalChainEditor : DataContentBase<object, ApprovalChainEntityDto>
    {
        #region Properties
        /// <summary>
        /// Plain backing fields that are read and written only through the matching public
        /// properties below; assigning a field directly would skip the change notification.
        /// </summary>
        private bool hideName;
        private bool allowRules;
        private bool allowExpiration;

        private string dropDowntextBoxCssClass;
        private string dropDownbuttonCssClass;
        private string dropDownListCssClass;
        private string approvalListCssClass;
        private string addButtonCssClass;
        private string advancedLinkCssClass;
        #endregion

        #region Override Properties
        /// <summary>
        /// The getter and setter delegate straight to the base, so value handling is unchanged; the
        /// override only attaches WritableValue and PropertyHidden to the inherited DefaultValue.
        /// </summary>
        [WritableValue, PropertyHidden] public override ApprovalChainEntityDto DefaultValue { get => base.DefaultValue; set => base.DefaultValue = value; }
        /// <summary>
        /// StaticInput follows the same pattern: the base behaviour is kept and only PropertyHidden
        /// is added.
        /// </summary>
        [PropertyHidden] public override bool StaticInput { get => base.StaticInput; set => base.StaticInput = value; }
        #endregion

        #region Behavior
        /// <summary>
        /// The three switches sit in the Behavior group with classification numbers -40, -41 and
        /// -42, and each raises its notification only after its field is assigned.
        /// </summary>
        [WritableValue, PropertyClassification(-40, "Hide Name", new[] { "Behavior" })] public bool HideName { get => hideName; set { hideName = value; OnPropertyChanged(nameof(HideName)); } }
        [WritableValue, PropertyClassification(-41, "Allow Rules", new[] { "Behavior" })] public bool AllowRules { get => allowRules; set { allowRules = value; OnPropertyChanged(nameof(AllowRules)); } }
        [WritableValue, PropertyClassification(-42, "Allow Expiration", new[] { "Behavior" })] public bool AllowExpiration { get => allowExpiration; set { allowExpiration = value; OnPropertyChanged(nameof(AllowExpiration)); } }
        #endregion

        #region Css Class
        //Dropdown
        [WritableValue, PropertyClassification(-5, "TextBox Css Class", new[] { "View", "Css Classes", "DropDown" }), SelectStringEditor(nameof(CssClassList))] 
        public string DropDownTextBoxCssClass { get => dropDowntextBoxCssClass; set { dropDowntextBoxCssClass = value; OnPropertyChanged(nameof(DropDownTextBoxCssClass)); } }

        /// <summary>
        /// All six CSS properties share classification -5 and draw their options through
        /// SelectStringEditor from the member named CssClassList; nameof keeps that reference
        /// checked by the compiler if the member is renamed.
        /// </summary>
        [WritableValue, PropertyClassification(-5, "Button Css Class", new[] { "View", "Css Classes", "DropDown" }), SelectStringEditor(nameof(CssClassList))]
        public string DropDownButtonCssClass { get => dropDownbuttonCssClass; set { dropDownbuttonCssClass = value; OnPropertyChanged(nameof(DropDownButtonCssClass)); } }

        [WritableValue, PropertyClassification(-5, "DropDownList Css Class", new[] { "View", "Css Classes", "DropDown" }), SelectStringEditor(nameof(CssClassList))] 
        public string DropDownListCssClass { get => dropDownListCssClass; set { dropDownListCssClass = value; OnPropertyChanged(nameof(DropDownListCssClass)); } }

        /// <summary>
        /// The last segment of each group path splits the CSS settings: three under DropDown, and
        /// one each under ApprovalList, AddButton and AdvancedLinkC.
        /// </summary>
        [WritableValue, PropertyClassification(-5, "ApprovalList Css Class", new[] { "View", "Css Classes", "ApprovalList" }), SelectStringEditor(nameof(CssClassList))] 
        public string ApprovalListCssClass { get => approvalListCssClass; set { approvalListCssClass = value; OnPropertyChanged(nameof(ApprovalListCssClass)); } }

        [WritableValue, PropertyClassification(-5, "Add Button Css Class", new[] { "View", "Css Classes", "AddButton" }), SelectStringEditor(nameof(CssClassList))] 
        public string AddButtonCssClass { get => addButtonCssClass; set { addButtonCssClass = value; OnPropertyChanged(nameof(AddButtonCssClass)); } }

        [WritableValue, PropertyClassification(-5, "AdvancedLink Css Class", new[] { "View", "Css Classes", "AdvancedLinkC" }), SelectStringEditor(nameof(CssClassList))] 
        public string AdvancedLinkCssClass { get => advancedLinkCssClass; set { advancedLinkCssClass = value; OnPropertyChanged(nameof(AdvancedLinkCssClass)); } }
        #endregion
    }
}
