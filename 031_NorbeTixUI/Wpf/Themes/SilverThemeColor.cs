// The theme editor's editable theme color and gradient (written from their callers in ThemeEditorContext,
// SilverThemeBrush and SilverGradientPanel): a theme color / gradient that edits through a DesignerColor
using System.ComponentModel;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
namespace NorbeTix.UI.Themes
{
    public sealed class SilverThemeColor : ThemeColor, INotifyPropertyChanged
    {
        public SilverThemeColor(ThemeEditorContext editorContext, ThemeColor themeColor)
        {
            this.EditorContext = editorContext;
            this.Name = themeColor.Name;
            this.Color = themeColor.Color;
        }

        public ThemeEditorContext EditorContext { get; set; }

        /// <summary>
        /// The color as the designer edits it; setting it stores the designer color's value as the
        /// theme color's.
        /// </summary>
        public DesignerColor DesignerColor
        {
            get { return this.ToDesignerColor(); }
            set
            {
                this.Color = value.ConvertToThemeColor().Color;
                OnPropertyChanged("Color");
                OnPropertyChanged("DesignerColor");
            }
        }

        /// <summary>
        /// A plain theme color of the same values, as the theme data stores it.
        /// </summary>
        public ThemeColor ThemeColor
        {
            get { return new ThemeColor() { Name = this.Name, Color = this.Color }; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public sealed class SilverThemeGradient : ThemeGradient, INotifyPropertyChanged
    {
        public SilverThemeGradient(ThemeEditorContext editorContext, ThemeGradient themeGradient)
        {
            this.EditorContext = editorContext;
            Copy(themeGradient);
        }

        public ThemeEditorContext EditorContext { get; set; }

        /// <summary>
        /// The gradient as the designer edits it; setting it replaces the gradient's type, color,
        /// points and breaks (the name stays).
        /// </summary>
        public DesignerColor DesignerColor
        {
            get { return this.ToDesignerColor(); }
            set
            {
                string name = this.Name;
                Copy(value.ConvertToThemeGradient());
                this.Name = name;
                OnPropertyChanged("DesignerColor");
            }
        }

        private void Copy(ThemeGradient themeGradient)
        {
            this.Name = themeGradient.Name;
            this.GradientType = themeGradient.GradientType;
            this.Color = themeGradient.Color;
            this.StartPoint = themeGradient.StartPoint;
            this.EndPoint = themeGradient.EndPoint;
            this.Gradients = themeGradient.Gradients;
        }

        /// <summary>
        /// A plain theme gradient of the same values, as the theme data stores it.
        /// </summary>
        public ThemeGradient ThemeGradient
        {
            get
            {
                ThemeGradient result = new ThemeGradient();
                result.Name = this.Name;
                result.GradientType = this.GradientType;
                result.Color = this.Color;
                result.StartPoint = this.StartPoint;
                result.EndPoint = this.EndPoint;
                result.Gradients = this.Gradients;
                return result;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
