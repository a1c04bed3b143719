/*
 * A themed TextBox with vertically centred content that raises PropertyChanged for its
 * WatermarkText through the same ChangeProperty helper used by the other form controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{    
    public class SilverFormTextBox : TextBox, INotifyPropertyChanged
    {
        public SilverFormTextBox()
            : base()
        {
			VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            ThemeManager.SetStyleKey(this, "TextBoxForForms");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Equal values, compared with Object.Equals, are not stored and raise no notification; the
        /// return value tells the caller whether anything changed.
        /// </summary>
        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertiesToUpdate)
        {
            if (Object.Equals(property, value))
                return false;

            property = value;

            foreach (string s in propertiesToUpdate ?? new string[0])
                OnPropertyChanged(s);

            return true;
        }

        /// <summary>
        /// Starts empty rather than null, so the getter returns an empty string until a value is
        /// set.
        /// </summary>
        private string watermarkText = string.Empty;

        public string WatermarkText
        {
            get
            {
                return watermarkText;
            }
            set
            {
                ChangeProperty<string>(ref watermarkText, value, "WatermarkText");
            }
        }
        
    }
    
}
