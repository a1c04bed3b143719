/*
 * Finds the ServiceHostManager Windows service's executable through its registry entry and writes
 * a marker file into that install's modules\Decisions.Local folder. The user is then told to
 * restart the service. Main stops early when the path lookup returns null.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Decisions.LocalModuleReset
{
    class Program
    {
        static void Main(string[] args)
        {
            string localModulesDirectoryPath = GetLocalModulesDirectoryPath();
            if (localModulesDirectoryPath == null)
            {
                Console.WriteLine("Service Host Manager installation not found");
                return;
            }

            // File.WriteAllText creates or overwrites the file but not its folder, so a missing
            // Decisions.Local directory throws here.
            File.WriteAllText(Path.Combine(localModulesDirectoryPath, "ForceLocalModule.txt"), "Reset Local Modules");

            Console.WriteLine("Restart Service Host Manager to Reset the Local Module");

        }

        internal static string GetLocalModulesDirectoryPath()
        {
            // Opens the key read-only; OpenSubKey returns null when the service is not registered.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\ServiceHostManager", false))
            {
                if (key == null)
                {
                    return null;
                }

                string imagePath = (string)key.GetValue("ImagePath");

                if (string.IsNullOrEmpty(imagePath))
                {
                    return null;
                }

                // Quoted ImagePath values become bare paths, e.g. "C:\App\Host.exe" becomes
                // C:\App\Host.exe.
                imagePath = imagePath.TrimStart('"').TrimEnd('"');
                if (!File.Exists(imagePath))
                {
                    return null;
                }

                // Example: C:\App\Host.exe yields C:\App\modules\Decisions.Local.
                return Path.Combine(Path.GetDirectoryName(imagePath), "modules", "Decisions.Local");
            }
        }
    }
}
