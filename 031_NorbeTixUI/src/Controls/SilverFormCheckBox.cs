/*
 * A themed CheckBox that raises PropertyChanged for its own plain properties through a shared
 * ChangeProperty helper; setting ResizeCheck to a new value switches the style key between the
 * plain and resize form styles.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    public class SilverFormCheckBox : CheckBox, INotifyPropertyChanged
    {
        public SilverFormCheckBox()
        {
            ThemeManager.SetStyleKey(this, "CheckBoxForForms");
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
        /// Returns false and raises nothing when Object.Equals finds the value unchanged; otherwise
        /// stores it and raises PropertyChanged once per listed name, treating a null name array as
        /// empty.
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

        private bool resizeCheck = false;
        private int checkPadding = 5;

        public int CheckPadding
        {
            get
            {
                return checkPadding;
            }
            set
            {
                ChangeProperty<int>(ref checkPadding, value, "CheckPadding");
            }
        }

        public bool ResizeCheck
        {
            get
            {
                return resizeCheck;
            }
            set
            {
                // The style key is swapped only when the value really changed, so setting the same
                // value again does not re-apply a style.
                if (ChangeProperty<bool>(ref resizeCheck, value, "ResizeCheck"))
                {
                    ThemeManager.SetStyleKey(this, value ? "CheckBoxForFormsWithResize" : "CheckBoxForForms");
                }
            }
        }
    }
}
