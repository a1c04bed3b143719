/*
 * Extends the actions bar with two designer-editable settings, a required actions source picked
 * from a dropdown list and a boolean reload setting.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;

namespace Welnotec.Components.Page.ReportViewer
{
    public class ReportViewActionBar:ActionsBar
    {
        private string actionSource;

        [WritableValue]
        [PropertyClassification(0, "Actions Source", new string[] { "Display Info" })]
        [SelectStringEditor("ReportViewers", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("Actions source is required")]
        public String ActionsSource
        {
            get { return actionSource; }
            set
            {
                actionSource = value;
                // Raised after the field is stored, so listeners reading ActionsSource see the new
                // value.
                this.OnPropertyChanged("ActionsSource");
            }
        }

        /// <summary>
        /// As an auto-property, this raises no property-changed notification, unlike ActionsSource.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Actions Source", new string[] { "Do Not Reload Actions" })]
        public bool ReloadActions { get; set; }
    }

}
