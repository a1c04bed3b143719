/*
 * Downloads one file from a remote server to a local path as a flow step. It adds two string
 * inputs to the base step's inputs and sets both to empty constants by default. When it runs, it
 * first checks that the remote file exists and then insists on an output path. It then copies the
 * file, logs the transfer and reports "found" or "not found".
 */
using System;
using System.IO;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using Rebex;
using Rebex.Net;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.SFtp
{
    [Writable, ValidationRules]
    [AutoRegisterStep("Download to File System by SFTP", "Integration", "FTP")]
    public class DownloadToFileSystemBySFtp : BaseSFtpStep
    {
        /// <summary>
        /// Logger under the "FlowStep" category, used only for the debug line written after a
        /// successful download.
        /// </summary>
        private readonly Log log = new Log("FlowStep");

        /// <summary>
        /// These outcome names are what RunSFtpStep returns, so they must match the entries listed
        /// in OutcomeScenarios.
        /// </summary>
        private const string OUTCOME_FOUND_PATH = "found";
        private const string OUTCOME_NOT_FOUND_PATH = "not found";
        
        /// <summary>
        /// Each input name is a key into data.Data and also a name in InputData and DefaultInputs,
        /// so all three places must use the same string.
        /// </summary>
        private const string INPUT_REMOTE_PATH_VAR_NAME = "Remote File Path";
        private const string INPUT_OUTPUT_FILEPATH_VAR_NAME = "Output File Path";

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(OUTCOME_FOUND_PATH),
                    new OutcomeScenarioData(OUTCOME_NOT_FOUND_PATH)
                };
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Appends to the base step's inputs instead of replacing them, so the inherited
                // inputs stay declared.
                return base.InputData.Concat(new[]
                {
                    new DataDescription((QuameVex)typeof(string), INPUT_REMOTE_PATH_VAR_NAME),
                    new DataDescription((QuameVex)typeof(string), INPUT_OUTPUT_FILEPATH_VAR_NAME, false, true)
                }).ToArray();
            }
        }

        protected override ResultData RunSFtpStep(Sftp sftpClient, StepStartData data)
        {
            // Direct indexing and cast, so the remote path input must be present in the step data.
            string remotePath = (string) data.Data[INPUT_REMOTE_PATH_VAR_NAME];

            // Existence is checked before the output path, so a missing remote file gives "not
            // found" even when no output path was supplied.
            if (!sftpClient.FileExists(remotePath))
            {
                return new ResultData(OUTCOME_NOT_FOUND_PATH);
            }
            
            String saveFileName;
            // A missing key, a null value and an empty string all fall through to the exception;
            // only a non-empty path proceeds.
            if (data.Data.ContainsKey(INPUT_OUTPUT_FILEPATH_VAR_NAME) && 
                !String.IsNullOrEmpty((String)data.Data[INPUT_OUTPUT_FILEPATH_VAR_NAME]))
            {
                saveFileName = (String) data.Data[INPUT_OUTPUT_FILEPATH_VAR_NAME];
            }
            else
            {
                throw new BusinessRuleException("Output File Path much be specified");
            }

            // Rebex copies the remote file to the local path saveFileName.
            sftpClient.GetFile(remotePath, saveFileName);
            log.Debug("downloaded file '{0}') from '{1}'", saveFileName, remotePath);

            return new ResultData(OUTCOME_FOUND_PATH);
        }

        public override string StepName
        {
            get
            {
                return "Get File From SFTP Server";
            }
        }

        public override IInputMapping[] DefaultInputs
        {
            get
            {
                // Both defaults are empty strings, so if the output path stays unmapped, a run
                // throws as soon as the remote file exists.
                return base.DefaultInputs.Concat(new IInputMapping[] {
                        new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping()
                        {
                            InputDataName = INPUT_REMOTE_PATH_VAR_NAME,
                            Value = ""
                        },
                        new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping()
                        {
                            InputDataName = INPUT_OUTPUT_FILEPATH_VAR_NAME,
                            Value = ""
                        }
                }).ToArray();
            }
        }
    }
}
