/*
 * A page component whose only setting is a CSS class, saved with the part and chosen from the
 * CssClassList drop-down.
 */
namespace Welnotec.Components.Page.Logging
{
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using System;

    public class LogViewerPart : NorbeTix.UI.Controls.SilverPart
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
