/*
 * Two flow steps wrap ZipUtilities. ZipStep takes a list of files plus an optional name, password,
 * AES key size and existing archive, and it either appends the files to that archive or builds a
 * new one. UnzipStep turns one archive into a list of FileData, using an optional password. Each
 * step describes its inputs and its single Done outcome through properties that are rebuilt on
 * every read. Run returns the result under the outcome's output name.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Path = System.IO.Path;

namespace TorveNor
{
    /// <summary>
    /// Step used for zipping and compressing files
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [Writable]
    [AutoRegisterStep("Zip (Advanced)", new string[]{"File Management", "Compression"})]
    public class ZipStep : ISyncStep, IDataConsumer, IDefaultInputMappingStep
    {
        public const string FILES_TO_ZIP_INPUT = "Files to Zip";
        public const string FILENAME_INPUT = "Result File Name";
        public const string PASSWORD_INPUT = "Password";
        public const string AES_KEY_SIZE = "AES Key Size";
        public const string EXISTING_ZIP_INPUT = "Existing Zip ( Append )";

        public const string PATH_DONE = "Done";

        public const string FILE_OUTPUT = "Zipped File";

        // Offered as choices by the key size editor; Run parses the chosen text back into an int.
        public string[] AesSizes { get { return new string[] { "0", "128", "256" }; } }

        // Run reads the one input flagged true as a FileData array and the others as single
        // values.
        public DataDescription[] InputData { get {
                return new List<DataDescription>()
                {
                    new DataDescription(typeof(FileData), FILES_TO_ZIP_INPUT, true),
                    new DataDescription(typeof(string), FILENAME_INPUT, false),
                    new DataDescription(typeof(string), PASSWORD_INPUT, false) { EditorAttribute = new PasswordTextAttribute()},
                    new DataDescription(typeof(string), AES_KEY_SIZE, false) { DisplayName = "AES Key Size (0=no encryption, 128, 256)", EditorAttribute = new SelectStringEditorAttribute(AesSizes) },
                    new DataDescription(typeof(FileData), EXISTING_ZIP_INPUT, false),
                }.ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                       {
                               new OutcomeScenarioData(PATH_DONE, 
                               new DataDescription(typeof(FileData), FILE_OUTPUT, false)
                           )
                       };
            }
        }

        // The defaults leave password and existing archive null and set the key size to "0", so
        // only the files and the file name have to be mapped.
        public IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
                       {
                           new NullInputMapping{ InputDataName = PASSWORD_INPUT },
                           new ConstantInputMapping(AES_KEY_SIZE, typeof(string).FullName, false, "0"),
                           new NullInputMapping{ InputDataName = EXISTING_ZIP_INPUT },
                       };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // A missing or wrongly typed value becomes null through the as cast and is rejected
            // here. The file name and password may stay null.
            var filesToZip = data.Data[FILES_TO_ZIP_INPUT] as FileData[];
            if (filesToZip == null)
            {
                throw new LoggedException("Files to Zip is null");
            }
            var filename = data.Data[FILENAME_INPUT] as string;
            var password = data.Data[PASSWORD_INPUT] as string;
            int aesSize = 0;
            if (data.Data.ContainsKey(AES_KEY_SIZE))
            {
                // A missing key or non-numeric text leaves aesSize at 0, because TryParse sets it
                // to 0 when it fails.
                int.TryParse(data.Data[AES_KEY_SIZE].ToString(), out aesSize);
            }
            var existingZip = data.Data[EXISTING_ZIP_INPUT] as FileData;

            FileData result;
            if (existingZip != null)
            {
                // The append path returns the same FileData object it was given, with new
                // contents. Renaming result therefore also renames the incoming existing zip. With
                // no file name, the archive keeps its existing name.
                result = ZipUtilities.AddFilesToZip(existingZip, filesToZip, password, aesSize);
                // replace zip file name - need to rename file
                if (!string.IsNullOrEmpty(filename))
                {
                    // The check is case-sensitive, so "Backup.ZIP" becomes "Backup.ZIP.zip".
                    if (!filename.EndsWith(".zip"))
                    {
                        filename += ".zip";
                    }
                    result.FileName = filename;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(filename))
                {
                    // Takes the first file that has a name, so "report.csv" gives "report.zip". If
                    // no file has a name, the archive is called "zip.zip".
                    string firstFileName = filesToZip.FirstOrDefault(x => !string.IsNullOrEmpty(x.FileName))?.FileName;
                    if (firstFileName != null)
                    {
                        filename = Path.GetFileNameWithoutExtension(firstFileName) + ".zip";
                    }
                    else
                    {
                        filename = "zip.zip";
                    }
                }
                if (!filename.EndsWith(".zip"))
                {
                    filename += ".zip";
                }

                // Passing four arguments selects the ZipFiles overload that takes an AES key size.
                result = ZipUtilities.ZipFiles(filename, filesToZip, password, aesSize);
            }

            return new ResultData(PATH_DONE, 
                new KeyValuePair<string, object>(FILE_OUTPUT, result)
            );
        }
    }

    /// <summary>
    /// Step used for unzipping and decompressing files
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [Writable]
    [AutoRegisterStep("Unzip (Advanced)", new string[] {"File Management", "Compression"})]
    public class UnzipStep : ISyncStep, IDataConsumer, IDefaultInputMappingStep
    {
        public const string ZIP_FILE_INPUT = "File to Unzip";
        public const string PASSWORD_INPUT = "Password";

        public const string PATH_DONE = "Done";

        public const string FILES_OUTPUT = "Files";

        public DataDescription[] InputData
        {
            get
            {
                return new List<DataDescription>()
                {
                    new DataDescription(typeof(FileData), ZIP_FILE_INPUT, false),
                    new DataDescription(typeof(string), PASSWORD_INPUT, false) { EditorAttribute = new PasswordTextAttribute()},
                }.ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                       {
                               new OutcomeScenarioData(PATH_DONE, 
                               new DataDescription(typeof(FileData), FILES_OUTPUT, true)
                           )
                       
                       };
            }
        }

        public IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
                       {
                           new NullInputMapping{ InputDataName = PASSWORD_INPUT },
                       };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // A missing input becomes null through the as cast and is rejected. A null password
            // reads the archive without one.
            var zippedFile = data.Data[ZIP_FILE_INPUT] as FileData;
            if (zippedFile == null)
            {
                throw new LoggedException("File to Unzip is null");
            }
            string password = data.Data[PASSWORD_INPUT] as string;

            // Entries come back in archive order, each named by its entry name.
            var result = ZipUtilities.UnzipFiles(zippedFile, password);

            return new ResultData(PATH_DONE,
                new KeyValuePair<string, object>(FILES_OUTPUT, result)
                );
        }
    }
}
