/*
 * Lets the user pick a theme for this device from a combo box, then save it or reset it. Theme
 * names load on a background thread and are merged into Themes on the UI thread, after which combo
 * selection changes feed DeviceThemeName. Save and Reset both store through ThemesHelper and
 * broadcast the current theme on the theme notification bus. They then read the stored device
 * theme back into DeviceThemeName.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NorbeTix.UI.Controls;
using TorveNor.Utilities.Messaging;
using TorveNor.SL;
using NorbeTix.UI.Themes;
using TorveNor.ServiceLayer.Services.Theme;
using System.Collections.ObjectModel;

namespace NorbeTix.UI.Themes.UI
{
    public partial class DeviceThemeDialog : SilverChildWindow
    {
        private string deviceThemeName;
        private ObservableCollection<string> themesCollection = new ObservableCollection<string>();

        public DeviceThemeDialog()
        {
            InitializeComponent();
			DefaultWindowSize = new Size(300, 100);
            SilverDispatcher.StartThread(InitializeThemesAsync);
        }

        public string DeviceThemeName
        {
            get
            {
                return deviceThemeName;
            }
            set
            {
                deviceThemeName = value;
                // A blank or whitespace name is neither added nor selected, yet both notifications
                // still fire, so IsDeviceThemeSetted turns false. A name missing from the list is
                // added first so the combo box can select it.
                if (!String.IsNullOrWhiteSpace(deviceThemeName))
                {
                    if (!themesCollection.Contains(deviceThemeName))
                    {
                        themesCollection.Add(deviceThemeName);
                    }
                    // Once the SelectionChanged handler is attached, selecting a different item
                    // calls back into this setter with the same name. That second pass selects the
                    // already selected item, which raises no further SelectionChanged.
                    comboThemes.SelectedItem = deviceThemeName;
                }
                OnPropertyChanged("DeviceThemeName");
                OnPropertyChanged("IsDeviceThemeSetted");
            }
        }

        public bool IsDeviceThemeSetted
        {
            get
            {
                return !String.IsNullOrWhiteSpace(DeviceThemeName);
            }
        }

        public bool DeviceThemeSaved { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<string> Themes
        {
            get
            {
                return themesCollection;
            }
        }

        private void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            ThemesHelper.ClearDeviceTheme();
            NotificationBusRepository.GetBus("ThemeNotificationBus").Send(ThemeManager.Instance.CurrentTheme);
            DeviceThemeName = ThemesHelper.GetDeviceTheme();
        }

        private void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            ThemesHelper.SaveDeviceTheme((string)comboThemes.SelectedItem);
            NotificationBusRepository.GetBus("ThemeNotificationBus").Send(ThemeManager.Instance.CurrentTheme);
            DeviceThemeName = ThemesHelper.GetDeviceTheme();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Themes Initialization

        private void InitializeThemesAsync()
        {
            string[] themes = ThemeDefinition.GetAvailableThemes();
            SilverDispatcher.Send(() =>
            {
                UpdateAvailableThemes(themes);
                // The handler is attached only after the list is filled, so changes made while
                // filling it are not routed into DeviceThemeName.
                comboThemes.SelectionChanged += OnComboThemesSelectionChanged;
            });
        }

        private void OnComboThemesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeviceThemeName = (string)comboThemes.SelectedItem;
        }

        private void UpdateAvailableThemes(string[] themes)
        {
            // Names already present, such as one added earlier through DeviceThemeName, are
            // skipped; with X already listed and themes X and Y, only Y is added.
            foreach (string theme in themes)
            {
                if (!themesCollection.Contains(theme))
                    themesCollection.Add(theme);
            }
        }
        #endregion
    }
}
