/*
 * Defines a navigation tree form control whose value is a selected node id, held as a string in
 * ValueObject. ConsumeData picks the source. With StaticInput false it reads the string stored
 * under DataName in the incoming data, and with it true it uses DefaultValue; both paths store
 * through SetValue. GetRuntimeValidationIssues adds one issue to the base list when that value is
 * empty and RequiredOnOutputs is not empty. The root folder and CSS properties are settings marked
 * ClientOption that raise change notifications.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace Welnotec.Components.Navigation
{
    public class NavigationTreeFormControl : DataContentBase<object, String>
    {
        private string rootFolderId = String.Empty;
        private bool specifyRootFolder = false;
        private string cssClass;
        private string textCssClass;

        /// <summary>
        /// Overridden only to attach designer attributes; the value itself stays in the base class.
        /// </summary>
        [ClientOption, WritableValue]
        [PropertyClassification(2, "Provide Selected Node", "Navigation Data")]
        public override bool StaticInput
        {
            get { return base.StaticInput;}
            set { base.StaticInput = value; }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(3, "Selected Node", "Navigation Data")]
        [PropertyHiddenByValue(nameof(StaticInput), true, false)]
        [FolderPickerEditor]
        public override string DefaultValue
        {
            get { return base.DefaultValue;}
            set { base.DefaultValue = value; }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(10, "Specify root folder", "Navigation Tree")]
        public bool SpecifyRootFolder
        {
            get => specifyRootFolder;
            set
            {
                // Returns early on an unchanged value so no change notification is raised.
                if(specifyRootFolder == value)
                    return;
                specifyRootFolder = value;
                OnPropertyChanged(nameof(SpecifyRootFolder));
            }
        }

        [ClientOption, WritableValue]
        [PropertyClassification(20, "Root folder", "Navigation Tree")]
        [PropertyHiddenByValue(nameof(SpecifyRootFolder), true, false)]
        [FolderPickerEditor]
        public string RootFolderId
        {
            get => rootFolderId; 
            set
            {
                // Same early return as SpecifyRootFolder: equal strings raise no notification.
                if(rootFolderId == value)
                    return;
                rootFolderId = value;
                OnPropertyChanged(nameof(RootFolderId));
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public String CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
        
        [WritableValue]
        [PropertyClassification(-5, "Text Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public String TextCssClass
        {
            get { return textCssClass; }
            set
            {
                textCssClass = value;
                OnPropertyChanged("TextCssClass");
            }
        }

        protected override string GetValue()
        {
            // A null ValueObject reads as an empty string, so callers of GetValue never get null.
            return ValueObject == null ? string.Empty : ValueObject.ToString();
        }

        protected override bool SetValue(string value)
        {
            // Always returns false after storing, and ConsumeData ignores the result.
            ValueObject = value;
            return( false );
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            if (StaticInput == false)
            {
                // Starts empty, so a null dictionary, a blank DataName or a missing key all clear
                // the value.
                string input = "";

                if (data != null && !String.IsNullOrWhiteSpace(DataName) && data.ContainsKey(DataName))
                {
                    // A non-string entry becomes null through "as"; SetValue stores that null, and
                    // GetValue later reads it as empty.
                    input = data[DataName] as string;
                }

                SetValue(input);
            }
            else
            {
                SetValue(DefaultValue);
            }
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // The base may return null, so an empty array is used instead before the issues are
            // copied into a list.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            // For example, a value of "" with one required output adds one issue whose message and
            // component list come from GetRuntimeErrorMessage.
            if (string.IsNullOrEmpty(this.GetValue()) && !(ArrayUtilities.IsEmpty(base.RequiredOnOutputs)))
            {
                string[] validatorComponents;
                string message = this.GetRuntimeErrorMessage(out validatorComponents);
                issues.Add(new ValidationIssue(this, message, validatorComponents));
            }
            return issues.ToArray();
        }
    }
}
