/*
 * Checks on load that the working directory is writable by writing and deleting a test file, and
 * asks for an Administrator account if that fails. It then reads any existing license.key to show
 * its expiry date, "No Expiration" or a read error, with a fallback hint when nothing was set. The
 * machine info string is shown so the user can copy it. The Apply button saves the pasted key text
 * as license.key in the working directory, overwriting any earlier file.
 */
using System;
using System.Windows;
using System.IO;

namespace Decisions.LicenseUtility
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }


        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                File.WriteAllText("license.test", "test");
                File.Delete("license.test");
            }
            catch
            {
                MessageBox.Show("Please run License Tool from an Administrator Account");
                Application.Current.Shutdown();
            }
            
            
            if (File.Exists("license.key"))
            {
                try
                {
                    // Any exception from reading the file or parsing the license lands in the
                    // catch below and replaces the label text.
                    String fileText = File.ReadAllText("license.key");
                    if (!string.IsNullOrEmpty(fileText))
                    {
                        DateTime? validity = TorveNor.Utilities.LicenseUtilities.GetLicenseValidUntil(fileText);
                        if (!validity.HasValue)
                            LabelCurrentLicense.Text = "No Expiration";
                        else
                            LabelCurrentLicense.Text = validity.Value.ToShortDateString();
                        
                    }
                    
                }
                catch
                {
                    LabelCurrentLicense.Text = "License file could not be read.  Please request a new style license from support.";
                }
            }

            // Covers a missing license.key and an empty one, since both leave the label unset.
            if (string.IsNullOrEmpty(LabelCurrentLicense.Text))
            {
                LabelCurrentLicense.Text = "Login and check /System for current license info.";
            }
            
            

            TxtMachineKey.Text = TorveNor.Utilities.LicenseUtilities.GetMachineInfoString();


        }

        private void ButtonApply_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TxtLicenseKey.Text))
            {
                MessageBox.Show("No license key present");
                return;
            }
                
                
            // The text is saved without being parsed, so an invalid key is only caught when it is
            // next read.
            File.WriteAllText("license.key", TxtLicenseKey.Text);
            
            MessageBox.Show("License ready.  Restart DranoFen or IIS App Pool to apply license.");
        }
    }
}
