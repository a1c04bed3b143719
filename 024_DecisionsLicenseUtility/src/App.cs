using System;
using System.Linq;
using System.Windows;
using TorveNor.Utilities;
using System.IO;

namespace Decisions.LicenseUtility
{
    public class App : Application
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);
        private const int ATTACH_PARENT_PROCESS = -1;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // This is the entry into this "command line" application.
          
            if (e.Args.Length > 0)
            {
                AttachConsole(ATTACH_PARENT_PROCESS);
                ProcessAsCmdLine(e.Args);
            }
            else
            {
                var window = new MainWindow();
                window.Show();
            }
        }

        private static void ProcessAsCmdLine(string[] args)
        {
            Console.Out.WriteLine("Running Decisions License Utility");
            try
            {
                File.WriteAllText("license.test", "test");
                File.Delete("license.test");
            }
            catch
            {
                Console.Out.WriteLine("Please run License Tool from an Administrator Account");
                Environment.Exit(10);
            }
            if (args[0] == "-machineid" && args.Length>1 && !String.IsNullOrEmpty(args[1]))
            {
                String fName = args[1];
                Console.Out.WriteLine("Preparing to write machineid to "+fName);
                Console.Out.Write(LicenseUtilities.GetMachineInfoString());
                try
                {
                    File.Delete(fName);
                    Console.Out.WriteLine("Old machine id file removed.");
                }
                catch
                {
                    // ignored
                }
                File.WriteAllText(fName, LicenseUtilities.GetMachineInfoString());
                Console.Out.WriteLine("File Written, send to support for license.");
                Environment.Exit(0);
            }
            else if (args[0] == "-lic" && args.Length>1 && !String.IsNullOrEmpty(args[1]))
            {
                String fName = args[1];
                Console.Out.WriteLine("Reading in license from "+fName+" and writing to license.key");

                String keyText = File.ReadAllText(fName);
                try
                {
                    DateTime? validity = LicenseUtilities.GetLicenseValidUntil(keyText);
                    File.WriteAllText("license.key", keyText);
                    if (validity.HasValue)
                        Console.Out.WriteLine($"License expires on: {validity}.  Restart ZALVOVEX and license will be applied.");
                    else
                        Console.Out.WriteLine($"License Never Expires.  Restart ZALVOVEX and license will be applied.");
                        
                }
                catch
                {
                    Console.Out.WriteLine("License data could not be read, probably invalid, please check.");
                    Environment.Exit(20);
                }
                Environment.Exit(0);
            }
            else
            {
                Console.Out.WriteLine(
                    "You can use this tool to get your machineid, or save your license key with the following parameters:");
                Console.Out.WriteLine("    -machineid {filename}  -  This will write your machine id to a file of the given file name.");
                Console.Out.WriteLine("    -lic {filename}        -  This will read in a license file of the given file name.");
                Environment.Exit(0);

            }
            
        }

       
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.4.0")]
        public void InitializeComponent()
        {

            this.Startup += new System.Windows.StartupEventHandler(this.Application_Startup);
        }

        [STAThread]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "5.0.4.0")]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
