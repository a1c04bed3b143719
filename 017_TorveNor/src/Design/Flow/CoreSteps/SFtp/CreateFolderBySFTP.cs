/*
 * Creates a directory on an SFTP server as a flow step. It reuses the base class's connection,
 * login and cleanup, and adds one string input, the "Remote Path". The path is passed to the
 * client's CreateDirectory call, and the step then reports its single "Done" outcome.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps.SFtp
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Create Remote SFTP Directory", "Integration", "FTP")]
    public class CreateFolderBySFTP : BaseSFtpStep
    {

#region constants
        private const string DONE_PATH = "Done";
        private const string INPUT_REMOTE_PATH_VAR_NAME = "Remote Path";
        #endregion
        /// <summary>
        /// Declares one outcome, whose name must match the string RunSFtpStep returns.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                {
                    new OutcomeScenarioData(DONE_PATH)
                };
            }
        }
        protected override ResultData RunSFtpStep(Rebex.Net.Sftp sftpClient, StepStartData data)
        {
            // The path is read straight from the step data; a missing key or non-string value
            // fails here before the directory call is made.
            string remotePath = (string)data.Data[INPUT_REMOTE_PATH_VAR_NAME];
            sftpClient.CreateDirectory(remotePath);
            return new ResultData(DONE_PATH);

        }
        public override string StepName
        {
            get
            {
                return "List Remote Files from SFTP Server";
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Appends the remote path to the base inputs, so it is declared whether or not the
                // connection settings come from data.
                return new List<DataDescription>(base.InputData)
                {
                    new DataDescription(new QuameVex(typeof(string)), INPUT_REMOTE_PATH_VAR_NAME, false, false, false),
                }.ToArray();
            }
        }
    }
}
