/*
 * Configures a file-upload component as a square upload area. The constructor gives each instance
 * a fresh GUID id, a fixed component name and a requested size of 230 by 230. Inherited
 * button-type, full-size and dialog CSS class settings are marked PropertyHidden. ShowKeyTriggers
 * is pinned to false, and a ContainerClass option chosen from a CSS class dropdown is added.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;

namespace Welnotec.Components
{
    public class SilverFileUploadArea : SilverFileUpload
    {

        public SilverFileUploadArea()
        {
            // Runs in the constructor so that every new instance gets its own ComponentId and its
            // size defaults before any property is set.
            Initialize();
        }

        private string containerClass;

        [PropertyHidden]
        public override FileUploadButtonType ButtonType { get => base.ButtonType; set => base.ButtonType = value; }

        /// <summary>
        /// Getter-only override, so key triggers read as off whatever the base class would report.
        /// </summary>
        [PropertyHidden]
        public override bool ShowKeyTriggers { get => false; }

        /// <summary>
        /// A null or empty FileLabel yields "Choose File". A whitespace-only label is not empty, so
        /// it is returned unchanged.
        /// </summary>
        protected override string GetFileLabel()
        {
            string s = FileLabel;

            if (String.IsNullOrEmpty(s))
            {
                s = "Choose File";
            }

            return s;
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Container Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string ContainerClass
        {
            get
            {
                return containerClass;
            }
            set
            {
                containerClass = value;
                // Raises a change notice so bound editors and client options pick up the new
                // class.
                OnPropertyChanged("ContainerClass");
            }
        }

        [PropertyHidden]
        public override bool UseFullSize { get => base.UseFullSize; set => base.UseFullSize = value; }

        [PropertyHidden]
        public override string DialogHeaderClass { get => base.DialogHeaderClass; set => base.DialogHeaderClass = value; }

        [PropertyHidden]
        public override string DialogBodyClass { get => base.DialogBodyClass; set => base.DialogBodyClass = value; }

        [PropertyHidden]
        public override string DialogFooterClass { get => base.DialogFooterClass; set => base.DialogFooterClass = value; }

        private void Initialize()
        {
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "File Upload Area";
            RequestedWidth = 230;
            RequestedHeight = 230;
        }
    }
}
