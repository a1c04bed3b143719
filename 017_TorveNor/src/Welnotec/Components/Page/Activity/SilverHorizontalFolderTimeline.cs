/*
 * Timeline part with a DoNotUseStateColor flag whose setter stores the value and raises
 * OnPropertyChanged on every assignment, even an unchanged one.
 */
using NorbeTix.UI.Controls;
using System.Windows;

namespace Welnotec.Components.Page.Activity
{
    public class SilverHorizontalFolderTimeline : SilverPart
    {
        private bool _doNotUseStateColor;
        public bool DoNotUseStateColor
        {
            get { return _doNotUseStateColor; }
            set
            {
                _doNotUseStateColor = value;
                OnPropertyChanged("DoNotUseStateColor");
            }
        }
    }
}
