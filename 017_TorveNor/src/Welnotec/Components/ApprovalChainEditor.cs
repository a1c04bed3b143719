/*
 * Designer-configurable editor component, marked obsolete, whose value is an
 * ApprovalChainEntityDto. An incoming value is either a string, which is resolved through
 * ApprovalChainEntityService.GetFromContext, or a DTO. GetConvertedValue then stamps the editor's
 * HideName, AllowRules and AllowExpiration settings onto the result. SetValue compares the
 * converted current and new values and, on a change, stores the new DTO and records the id
 * returned by CreateContextForDto in ContextId. ControlValues then publishes that id under
 * CONTEXT_KEY alongside the base pairs.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.Approvals;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public class ApprovalChainEditor : DataContentBase<object, ApprovalChainEntityDto>
    {
        /// <summary>
        /// Within this class only SetValue writes it: the id from CreateContextForDto for the
        /// stored DTO, or null once the value is cleared. It is also settable from outside, and
        /// ControlValues emits whatever it currently holds.
        /// </summary>
        public string ContextId { get; set; }

        /// <summary>
        /// Key under which ControlValues publishes ContextId.
        /// </summary>
        public const string CONTEXT_KEY = "CONTEXT_KEY";

        /// <summary>
        /// Overridden only to attach designer attributes; reads and writes still go to the base
        /// property's storage.
        /// </summary>
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyHidden]
        public override ApprovalChainEntityDto DefaultValue { get => base.DefaultValue; set => base.DefaultValue = value; }

        /// <summary>
        /// Hidden from the property grid; the value itself still lives in the base property.
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden]
        public override bool StaticInput { get => base.StaticInput; set => base.StaticInput = value; }

        /// <summary>
        /// Copied onto a DTO only when GetConvertedValue runs, so changing this flag does not alter
        /// the DTO already stored until the next conversion.
        /// </summary>
        private bool hideName;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-40, "Hide Name", "Behavior")]
        public bool HideName
        {
            get => this.hideName;
            set
            {
                this.hideName = value;
                this.OnPropertyChanged("HideName");
            }
        }

        private bool allowRules;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-41, "Allow Rules", "Behavior")]
        public bool AllowRules
        {
            get => this.allowRules;
            set
            {
                this.allowRules = value;
                this.OnPropertyChanged("AllowRules");
            }
        }

        private bool allowExpiration;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-42, "Allow Expiration", "Behavior")]
        public bool AllowExpiration
        {
            get => this.allowExpiration;
            set
            {
                this.allowExpiration = value;
                this.OnPropertyChanged("AllowExpiration");
            }
        }

        /// <summary>
        /// The css class properties below are only stored and announced through OnPropertyChanged;
        /// nothing else in this class reads them.
        /// </summary>
        private string dropDowntextBoxCssClass;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes", "DropDown")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string DropDownTextBoxCssClass
        {
            get => this.dropDowntextBoxCssClass;
            set
            {
                this.dropDowntextBoxCssClass = value;
                this.OnPropertyChanged("DropDownTextBoxCssClass");
            }
        }

        private string dropDownbuttonCssClass;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-5, "Button Css Class", "View", "Css Classes", "DropDown")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string DropDownButtonCssClass
        {
            get => this.dropDownbuttonCssClass;
            set
            {
                this.dropDownbuttonCssClass = value;
                this.OnPropertyChanged("DropDownButtonCssClass");
            }
        }

        private string dropDownListCssClass;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-5, "DropDownList Css Class", "View", "Css Classes", "DropDown")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string DropDownListCssClass
        {
            get => this.dropDownListCssClass;
            set
            {
                this.dropDownListCssClass = value;
                this.OnPropertyChanged("DropDownListCssClass");
            }
        }

        private string approvalListCssClass;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-5, "ApprovalList Css Class", "View", "Css Classes", "ApprovalList")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string ApprovalListCssClass
        {
            get => this.approvalListCssClass;
            set
            {
                this.approvalListCssClass = value;
                this.OnPropertyChanged("ApprovalListCssClass");
            }
        }

        private string addButtonCssClass;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-5, "Add Button Css Class", "View", "Css Classes", "AddButton")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string AddButtonCssClass
        {
            get => this.addButtonCssClass;
            set
            {
                this.addButtonCssClass = value;
                this.OnPropertyChanged("AddButtonCssClass");
            }
        }

        private string advancedLinkCssClass;
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(-5, "AdvancedLink Css Class", "View", "Css Classes", "AdvancedLinkC")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string AdvancedLinkCssClass
        {
            get => this.advancedLinkCssClass;
            set
            {
                this.advancedLinkCssClass = value;
                this.OnPropertyChanged("AdvancedLinkCssClass");
            }
        }

        [TorveNor.Design.Properties.PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                // Builds a fresh array on every read: the base pairs followed by one CONTEXT_KEY
                // pair, which is added even when ContextId is null.
                List<TorveNor.ServiceLayer.Services.ContextData.DataPair> existingPairs = base.ControlValues.ToList<TorveNor.ServiceLayer.Services.ContextData.DataPair>();
                existingPairs.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(CONTEXT_KEY, this.ContextId));
                return existingPairs.ToArray<TorveNor.ServiceLayer.Services.ContextData.DataPair>();
            }
        }

        #region Methods

        /// <summary>
        /// A non-empty string is treated as a context id and looked up, and a DTO passes through as
        /// the same reference. Null, an empty string or any other type yields null, and the flags
        /// below are then skipped.
        /// </summary>
        protected internal override ApprovalChainEntityDto GetConvertedValue(object value)
        {
            ApprovalChainEntityDto settings = null;
            if (value is string strValue && !string.IsNullOrEmpty(strValue))
            {
                settings = ApprovalChainEntityService.GetFromContext(strValue);
            }
            else if (value is ApprovalChainEntityDto dtoValue)
            {
                settings = dtoValue;
            }
            // This mutates the resolved object, so a DTO handed to SetValue carries these flags
            // afterwards. The three Hide flags are always forced to true, while HideName,
            // AllowExpiration and AllowRules follow this editor's settings.
            if (settings != null)
            {
                settings.HideDataDesctiptions = true;
                settings.HideAllowExpiration = true;
                settings.HideAllowRules = true;

                settings.HideName = this.HideName;
                settings.AllowExpiration = this.AllowExpiration;
                settings.AllowRules = this.AllowRules;
            }
            return settings;
        }

        /// <summary>
        /// Reads the stored object directly, without conversion, so a string held in ValueObject
        /// reads as null here.
        /// </summary>
        protected override ApprovalChainEntityDto GetValue()
        {
            return this.ValueObject as ApprovalChainEntityDto;
        }

        /// <summary>
        /// Both sides are converted before the comparison. Null to null returns false. Null to a
        /// DTO, or a DTO to null, returns true. Two DTOs are compared by the DTO's Equals, so the
        /// result depends on that type's equality.
        /// </summary>
        protected override bool SetValue(ApprovalChainEntityDto value)
        {
            // Converting the current value may resolve a string through the service, and it also
            // restamps the editor flags on an already stored DTO.
            var currentValue = GetConvertedValue(this.ValueObject);
            var newValue = this.GetConvertedValue(((object)value));
            if ((currentValue == null && newValue != null) ||
                (currentValue != null && newValue == null) ||
                (currentValue != null && !currentValue.Equals(newValue)))
            {
                // Stores the caller's object, which the conversion above has already stamped with
                // the editor flags.
                this.ValueObject = value;
                // ContextId is refreshed only on a real change, which keeps it in step with the
                // stored DTO; a null value clears it rather than leaving an old id behind.
                if (GetValue() != null)
                {
                    this.ContextId = ApprovalChainEntityService.CreateContextForDto(GetValue());
                }
                else
                {
                    this.ContextId = null;
                }
                return true;
            }
            return false;
        }
        #endregion Methods
    }
}
