/*
 * Runs a Python script supplied as bytes. It writes the bytes to a randomly named .py file in the
 * temp folder and starts the given interpreter on that file with the parameters. Stdout and stderr
 * are captured with the temp path removed. The finally block deletes the temp file whether or not
 * the run succeeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Decisions.ML.Python
{
    public class PythonUtilities
    {
        public static void ExecutePythonScript(byte[] fileData, string pythonPath, String[] parameters, string workingDirectory, out string output, out string error)
        {
            String filePath = null;
            try {
                filePath = CreateTempPythonFile(fileData);
                
                ProcessStartInfo start = new ProcessStartInfo(pythonPath);
                if (!String.IsNullOrEmpty(workingDirectory))
                {
                    if (!Directory.Exists(workingDirectory))
                    {
                        throw new Exception("Working directory not found.");
                    }
                    start.WorkingDirectory = workingDirectory;
                }
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.RedirectStandardError = true;
                // Parameters are joined with single spaces and no added quoting; null parameters
                // leave only the quoted script path.
                start.Arguments = $"\"{filePath}\" {String.Join(" ", parameters?? new String[]{})}";

                using (Process process = Process.Start(start)) {
                    // Stderr is drained asynchronously while stdout is read to the end, so neither
                    // redirected pipe can fill and stall the child.
                    var errorTask = process.StandardError.ReadToEndAsync();
                    using (StreamReader reader = process.StandardOutput) {
                        output = reader.ReadToEnd();
                        // Stripping the temp path keeps the random file name out of the returned
                        // text, such as tracebacks.
                        output = output.Replace(filePath, "").Trim();
                    }
                    using (StreamReader reader = process.StandardError)
                    {
                        error = errorTask.Result;
                        error = error.Replace(filePath, "").Trim();
                    }
                }
            } finally {
                // If CreateTempPythonFile threw, filePath is still null and File.Exists returns
                // false, so nothing is deleted.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }

        private static String CreateTempPythonFile(byte[] fileData)
        {
            string tempFile = Path.GetRandomFileName();
            tempFile = Path.ChangeExtension(tempFile, ".py");
            string fullPath = Path.Combine(Path.GetTempPath(), tempFile);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            // With null data the path is returned but no file is written.
            if (fileData != null)
            {
                File.WriteAllBytes(fullPath, fileData);
            }
            return fullPath;
        }
    }
}
