/*
 * A multi-file upload component variant that hides the inherited button placement, key trigger and
 * dialog CSS options from the property editor while still passing their values through to the base
 * class. It adds a ContainerClass option, picked from the CssClassList dropdown and sent to the
 * client as a writable value. The constructor gives each instance a fresh GUID as its ComponentId,
 * a display name and a default requested size of 400 by 230. When no FileLabel is set, the label
 * falls back to a fixed prompt.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    public class SilverMultiFileUploadArea : SilverMultiFileUpload, IBeforeFormSessionSurfaceSerializing
    {
        private string containerClass;

        public SilverMultiFileUploadArea()
        {
            Initialize();
        }

        [PropertyHidden]
        public override MultiFileUploadButtonType ButtonType
        {
            get => base.ButtonType;
            set => base.ButtonType = value;
        }

        /// <summary>
        /// Fixed to false and hidden, so key triggers cannot be switched on for this component.
        /// </summary>
        [PropertyHidden]
        public override bool ShowKeyTriggers => false;

        [PropertyHidden]
        public override UploadButtonHorizontalAlignment ButtonHorizontalAlignment
        {
            get => base.ButtonHorizontalAlignment;
            set => base.ButtonHorizontalAlignment = value;
        }

        [PropertyHidden]
        public override UploadButtonVerticalAlignment ButtonVerticalAlignment
        {
            get => base.ButtonVerticalAlignment;
            set => base.ButtonVerticalAlignment = value;
        }

        [PropertyHidden]
        public override string  DialogHeaderClass {
            get => base.DialogHeaderClass; 
            set => base.DialogHeaderClass = value;
        }

        [PropertyHidden]
        public override string DialogBodyClass
        {
            get => base.DialogBodyClass;
            set => base.DialogBodyClass = value;
        }

        [PropertyHidden]
        public override string DialogFooterClass
        {
            get => base.DialogFooterClass;
            set => base.DialogFooterClass = value;
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Container Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public virtual string ContainerClass
        {
            get => containerClass;
            set
            {
                containerClass = value;
                // Notifies with the property name on every assignment, even when the new value
                // equals the old one.
                OnPropertyChanged(nameof(ContainerClass));
            }
        }

        protected override string GetFileLabel()
        {
            string result = FileLabel;
            // Both a null and an empty FileLabel count as unset, so either yields the default
            // prompt.
            if (string.IsNullOrEmpty(result))
                result = "Choose File(s)";

            return result;
        }

        private void Initialize()
        {
            // A new GUID for each constructed instance keeps component ids distinct between
            // instances.
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Multi File Upload Area";
            RequestedWidth = 400;
            RequestedHeight = 230;
        }
    }
}
