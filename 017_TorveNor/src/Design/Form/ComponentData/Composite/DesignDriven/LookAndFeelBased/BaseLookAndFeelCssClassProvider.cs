/*
 * Holds a list of CSS class names and two chosen class names, one for labels and one for controls,
 * and raises PropertyChanged whenever any of the three is set. The editor attributes on
 * LabelCssClass and ControlCssClass refer to CssClassList by the string "CssClassList", so
 * renaming that property would break their link to it.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.ComponentModel;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased
{
    [Writable]
    [ClientOptionProvider]
    public abstract class BaseLookAndFeelCssClassProvider : INotifyPropertyChanged
    {
        public BaseLookAndFeelCssClassProvider() : base()
        { }

        public BaseLookAndFeelCssClassProvider(string[] cssClassList)
        {
            // Assigning through the property rather than the field still calls OnPropertyChanged,
            // but a new instance has no subscribers yet, so no event is raised here.
            this.CssClassList = cssClassList;
        }

        private string[] cssClassList;
        [PropertyHidden]
        public string[] CssClassList
        {
            get { return this.cssClassList; }
            set
            {
                this.cssClassList = value;
                // The name is a string literal and must match the property name exactly, or
                // listeners will not recognise which property changed.
                this.OnPropertyChanged("CssClassList");
            }
        }

        private string labelCssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Label Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string LabelCssClass
        {
            get { return this.labelCssClass; }
            set
            {
                this.labelCssClass = value;
                this.OnPropertyChanged("LabelCssClass");
            }
        }

        private string controlCssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Control Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string ControlCssClass
        {
            get { return this.controlCssClass; }
            set
            {
                this.controlCssClass = value;
                this.OnPropertyChanged("ControlCssClass");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised and no event args are
            // allocated.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
