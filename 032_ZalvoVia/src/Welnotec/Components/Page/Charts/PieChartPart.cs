/*
 * A ChartPart subclass that adds a label background CSS class and stores its label text CSS class
 * in its own field. Both are saved with the part and chosen from the CssClassList drop-down.
 */
namespace Welnotec.Components.Page.Charts
{
    using TorveNor;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Page.Layouts;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Report;
    using TorveNor.Utilities;
    using System;
    using System.Windows;

    public class PieChartPart : ChartPart
    {
        private string labelBackgroundCssClass;
        private string labelTextCssClass;

        [WritableValue]
        [PropertyClassification(-6, "Label Background CssClass", new[] { TorveNor.Design.Form.FormDesignerTabs.View, TorveNor.Design.Form.FormDesignerTabs.CssClasses })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LabelBackgroundCssClass
        {
            get { return labelBackgroundCssClass; }
            set
            {
                labelBackgroundCssClass = value;
                OnPropertyChanged("LabelBackgroundCssClass");
            }
        }

        /// <summary>
        /// This property hides ChartPart.LabelTextCssClass using new. Values set through a
        /// PieChartPart reference land in this class's field, and the base field stays unset.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-7, "Label Text Css Class", new[] { TorveNor.Design.Form.FormDesignerTabs.View, TorveNor.Design.Form.FormDesignerTabs.CssClasses })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public new string LabelTextCssClass
        {
            get { return labelTextCssClass; }
            set
            {
                labelTextCssClass = value;
                OnPropertyChanged("LabelTextCssClass");
            }
        }
    }
}
