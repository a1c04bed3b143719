/*
 * Holds the form-designer settings for a navigation tree control. The data settings StaticInput
 * and DefaultValue belong to DataContentBase and are overridden only to attach designer and
 * client-option attributes, so both pass straight through to the base. Properties marked
 * ClientOption reach the client through ControlOptionsData's attribute scan under camel-cased keys
 * such as staticInput, defaultValue, specifyRootFolder, rootFolderId and textCssClass. CssClass
 * carries no ClientOption attribute and is not sent by that scan.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Content;
using System.ServiceModel;
using TorveNor;

namespace Welnotec.Components.Navigation
{
    public sealed class NavigationTreeFormControl : DataContentBase<object, string>
    {
        #region Fields
        private bool specifyRootFolder = false;
        /// <summary>
        /// Starts as an empty string, not null, so the client receives an empty rootFolderId when
        /// no folder has been picked.
        /// </summary>
        private string rootFolderId = String.Empty;
        private string cssClass;
        private string textCssClass;
        /// <summary>
        /// The value lives in the base class; this override adds only the attributes.
        /// </summary>
        [ClientOption()]
        [PropertyClassification(2, "Provide Selected Node", new string[] { "Navigation Data" })]
        [WritableValue]
        public override bool StaticInput
        {
            get
            {
                return base.StaticInput;
            }
            set
            {
                base.StaticInput = value;
            }
        }
        [ClientOption()]
        [WritableValue]
        [PropertyClassification(3, "Selected Node", new string[] { "Navigation Data" })]
        [PropertyHiddenByValue("StaticInput", true)]
        [FolderPickerEditor()]
        public override string DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }
        #endregion
        #region ClientProperties

        [WritableValue()]
        [ClientOption()]
        [PropertyClassification(10, "Specify root folder", new string[] { "Navigation Tree" })]
        public bool SpecifyRootFolder
        {
            get { return this.specifyRootFolder; }
            set
            {
                // Assigning the current value returns early, so no change notification is raised
                // for it.
                if (this.specifyRootFolder == value)
                    return;
                this.specifyRootFolder = value;
                this.OnPropertyChanged("SpecifyRootFolder");
            }
        }

        [WritableValue()]
        [ClientOption()]
        [PropertyClassification(20, "Root folder", new string[] { "Navigation Tree" })]
        [PropertyHiddenByValue("SpecifyRootFolder", true)]
        [FolderPickerEditor()]
        public string RootFolderId
        {
            get { return this.rootFolderId; }
            set
            {
                if (this.rootFolderId == value)
                    return;
                this.rootFolderId = value;
                this.OnPropertyChanged("RootFolderId");
            }
        }
        #endregion

        #region high level
        [WritableValue()]
        [PropertyClassification(-5, "Css Class", new string[] { "View", "Css Classes" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
        [WritableValue()]
        [PropertyClassification(-5, "Text Css Class", new string[] { "View", "Css Classes" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption()]
        public string TextCssClass
        {
            get { return this.textCssClass; }
            set
            {
                this.textCssClass = value;
                this.OnPropertyChanged("TextCssClass");
            }
        }
        #endregion
    }
}
