/*
 * Defines a flow step that builds a zip from a list of files, either as a new archive or by
 * appending to an existing one, with an optional password. Run chooses the path by whether the
 * existing-zip input is set. It then settles the result file name and hands the archive work to
 * ZipUtilities.ZipFiles or ZipUtilities.AddFilesToZip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor
{
    [Design.Flow.StepImplementations.ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [Writable()]
    [AutoRegisterStep("Zip (Advanced)", new string[] { "Integration", "File", "Zip" })]
    public class ZipStep : ISyncStep, IDefaultInputMappingStep
    {
        public const string FILES_TO_ZIP_INPUT = "Files to Zip";
        public const string FILENAME_INPUT = "Result File Name";
        public const string PASSWORD_INPUT = "Password";
	    public const string EXISTING_ZIP_INPUT = "Existing Zip ( Append )";

        public const string PATH_DONE = "Done";
        public const string FILE_OUTPUT = "Zipped File";

        public DataDescription[] InputData
        {
            get
            {
                var inputs = new List<DataDescription>();

                // Run reads this input as a FileData[]; any other value becomes null there and
                // stops the step with an exception.
                inputs.Add(new DataDescription(typeof(FileData), FILES_TO_ZIP_INPUT, true));
                inputs.Add(new DataDescription(typeof(string), FILENAME_INPUT, false));
                inputs.Add(new DataDescription(typeof(string), PASSWORD_INPUT, false) { EditorAttribute = new PasswordTextAttribute() });

                inputs.Add(new DataDescription(typeof(FileData), EXISTING_ZIP_INPUT, false));

                return inputs.ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData(PATH_DONE, new DataDescription(typeof(FileData), FILE_OUTPUT, false)) };
            }
        }

        public TorveNor.Design.Flow.Mapping.IInputMapping[] DefaultInputs
        {
            get
            {
                // Password and existing zip both default to null, which produces an unencrypted
                // new archive unless the user maps them.
                return new TorveNor.Design.Flow.Mapping.IInputMapping[] {
                    new TorveNor.Design.Flow.Mapping.InputImpl.NullInputMapping() { InputDataName=PASSWORD_INPUT },
                    new TorveNor.Design.Flow.Mapping.InputImpl.NullInputMapping() { InputDataName=EXISTING_ZIP_INPUT }
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            var filesToZip = data.Data[FILES_TO_ZIP_INPUT] as FileData[];
            if (filesToZip == null)
                throw new Exception("Files to Zip is null");

            var resultFileName = data.Data[FILENAME_INPUT] as string;

            var password = data.Data[PASSWORD_INPUT] as string;

	        var existingZipToAddTo = data.Data[EXISTING_ZIP_INPUT] as FileData;

            FileData outFile;
            if (existingZipToAddTo != null)
            {
                // AddFilesToZip writes the new contents into the FileData it is given and returns
                // that same object, so the rename below also renames the existing-zip value passed
                // in. Without a result name, the existing zip keeps its own name.
                outFile = ZipUtilities.AddFilesToZip(existingZipToAddTo, filesToZip, password);
                if (!String.IsNullOrEmpty(resultFileName))
                {
                    // The suffix test is case-sensitive, so "Data.ZIP" becomes "Data.ZIP.zip".
                    if (!resultFileName.EndsWith(".zip"))
                        resultFileName += ".zip";
                    outFile.FileName = resultFileName;
                }
            }
            else
            {
                if (String.IsNullOrEmpty(resultFileName))
                {
                    // With no name given, the first input file that has a name decides it:
                    // "report.csv" yields "report.zip". If no file has a name, the result is
                    // "zip.zip".
                    string firstFileWithName = filesToZip.FirstOrDefault(x => !String.IsNullOrEmpty(x.FileName))?.FileName;
                    if (firstFileWithName != null)
                        resultFileName = System.IO.Path.GetFileNameWithoutExtension(firstFileWithName) + ".zip";
                    else
                        resultFileName = "zip.zip";
                }

                // Only a user-supplied name can lack the suffix here, since both derived names
                // already end in ".zip".
                if (!resultFileName.EndsWith(".zip"))
                    resultFileName += ".zip";

                outFile = ZipUtilities.ZipFiles(resultFileName, filesToZip, password);
            }

            return new ResultData(PATH_DONE, new KeyValuePair<string, object>(FILE_OUTPUT, outFile));
        }
    }
}
