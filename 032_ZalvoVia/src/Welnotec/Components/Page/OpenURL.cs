/*
 * Configurable button carrying a URL, a CSS class, and two client options for how the URL opens: a
 * new-tab flag and a window name. Url and CssClass raise a change notification after storing,
 * while OpenInNewTab and WindowName are auto-properties and raise none.
 */
using System;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components.Page.Components;
using TorveNor.ServiceLayer;

namespace Welnotec.Components.Page
{

    public class OpenURL : ConfigurableButton
    {

        private string url;
        /// <summary>
        /// Marked as required with the message shown, but the setter itself accepts a null or empty
        /// value without any check.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "URL", "URL Settings")]
        [RequiredProperty("URL can not be null")]
        public string Url
        {
            get { return this.url; }
            set
            {
                this.url = value;
                base.OnPropertyChanged("Url");
            }
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(10, "Open In New Tab", "URL Settings")]
        public bool OpenInNewTab { get; set; }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(11, "Window Name", "URL Settings")]
        public String WindowName { get; set; }

        private string cssClass;
        [WritableValueAttribute]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
