/*
 * Defines a flow step that unpacks a zip FileData, which may be password-protected, into the files
 * it holds. The designer reads InputData, OutcomeScenarios and DefaultInputs to describe the step.
 * At run time Run pulls both inputs out of StepStartData by their constant names, passes them to
 * ZipUtilities.UnzipFiles, and returns the extracted array on the single Done outcome.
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
    [AutoRegisterStep("Unzip (Advanced)", new string[] { "Integration", "File", "Zip" })]
    public class UnzipStep : ISyncStep, IDefaultInputMappingStep
    {
        // These constants are both the designer labels and the keys Run uses to read
        // StepStartData.Data, so renaming one changes the label and the lookup together.
        public const string ZIP_FILE_INPUT = "File to Unzip";
        public const string PASSWORD_INPUT = "Password";


        public const string PATH_DONE = "Done";
        public const string FILES_OUTPUT = "Files";

        public DataDescription[] InputData
        {
            get
            {
                var inputs = new List<DataDescription>();

                inputs.Add(new DataDescription(typeof(FileData), ZIP_FILE_INPUT, false));
                inputs.Add(new DataDescription(typeof(string), PASSWORD_INPUT, false) { EditorAttribute = new PasswordTextAttribute() });

                return inputs.ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData(PATH_DONE, new DataDescription(typeof(FileData), FILES_OUTPUT, true)) };
            }
        }

        public TorveNor.Design.Flow.Mapping.IInputMapping[] DefaultInputs
        {
            get
            {
                // The password maps to null by default, so the step runs against unencrypted
                // archives without the user wiring a value.
                return new TorveNor.Design.Flow.Mapping.IInputMapping[] {
                    new TorveNor.Design.Flow.Mapping.InputImpl.NullInputMapping() { InputDataName=PASSWORD_INPUT }
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // The as-cast turns a value of any other type into null, so a wrongly typed mapping
            // fails here with the same message as a missing file.
            var zipFile = data.Data[ZIP_FILE_INPUT] as FileData;
            if (zipFile == null)
                throw new Exception("File to Unzip is null");

            // A non-string value also becomes null here, and UnzipFiles then reads the archive
            // with no password set.
            var password = data.Data[PASSWORD_INPUT] as string;

            var extractedFiles = ZipUtilities.UnzipFiles(zipFile, password);

            return new ResultData(PATH_DONE, new KeyValuePair<string, object>(FILES_OUTPUT, extractedFiles));
        }
    }   
}
