/*
 * Wraps a ThemeBrush so an editor can bind to it and be told when its resolved color changes. The
 * constructor copies the source brush's fields, and DesignerColor resolves the brush's Color or
 * Gradient through the shared ThemeEditorContext on every read. Update and Refresh raise a change
 * notification for DesignerColor, and ThemeBrush hands back a plain copy of the current fields.
 */
using System.ComponentModel;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
namespace NorbeTix.UI.Themes
{
    public sealed class SilverThemeBrush : ThemeBrush, INotifyPropertyChanged
    {
        /// <summary>
        /// All five fields are copied once, and the source brush is not kept, so later edits to it
        /// are not seen here.
        /// </summary>
        public SilverThemeBrush(ThemeEditorContext editorContext, ThemeBrush themeBrush)
        {
            this.EditorContext = editorContext;

            // Copy themeBrush properties
            this.Category			= themeBrush.Category;
            this.Control			= themeBrush.Control;
            this.Property			= themeBrush.Property;
            this.Color				= themeBrush.Color;
            this.Gradient			= themeBrush.Gradient;
        }
		
		public ThemeEditorContext EditorContext { get; set; }
        /// <summary>
        /// Color wins over Gradient, so a brush with both set resolves through the color lookup
        /// only; the result is null when neither is set or the lookup returns null.
        /// </summary>
        public DesignerColor DesignerColor
        {
            get
            {
				DesignerColor returnColor = null;
				if (this.Color != null)
				{
					SilverThemeColor silverThemeColor = this.EditorContext.GetThemeColor(this.Color);
					if (silverThemeColor != null)
					{
						returnColor = silverThemeColor.DesignerColor;
					}
				}
				else if (this.Gradient != null)
				{
					SilverThemeGradient silverThemeGradient = this.EditorContext.GetThemeGradient(this.Gradient);
					if (silverThemeGradient != null)
					{
						returnColor = silverThemeGradient.DesignerColor;
					}
				}
				return returnColor;
			}
		}
		
		/// <summary>
		/// Nothing changes here; the notification makes listeners re-read DesignerColor, which
		/// repeats the context lookup.
		/// </summary>
		internal void Refresh()
		{
			OnPropertyChanged("DesignerColor");
		}
        /// <summary>
        /// Only Color and Gradient are taken from the other brush, so Category, Control and
        /// Property stay as they were.
        /// </summary>
        internal void Update(SilverThemeBrush silverThemeBrush)
        {
			this.Color = silverThemeBrush.Color;
			this.Gradient = silverThemeBrush.Gradient;
			OnPropertyChanged("DesignerColor");
        }
        /// <summary>
        /// Each read builds a new ThemeBrush, so changing the returned object does not change this
        /// one.
        /// </summary>
        public ThemeBrush ThemeBrush
        {
			get
			{
				return new ThemeBrush()
				{
					Category		= this.Category,
					Control			= this.Control,
					Property		= this.Property,
					Color			= this.Color,
					Gradient		= this.Gradient,
				};
			}
        }
        #region INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
            // With no subscribers the event is null, and this check skips raising it.
            if (PropertyChanged != null)
			    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
        #endregion
    }
}
