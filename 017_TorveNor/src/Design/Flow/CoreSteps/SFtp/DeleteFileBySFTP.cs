/*
 * Deletes one file on an SFTP server as a flow step, building on the base class's connection
 * handling. It takes a "Remote File Path" input and first checks whether the file exists. A
 * missing file leads to the "Not Found" outcome without any delete call, and an existing file is
 * deleted and leads to "Deleted".
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.SFtp
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Delete File by SFTP", "Integration","FTP")]
    public class DeleteFileBySFTP : BaseSFtpStep
    {

#region constants
        private const string OUTCOME_DELETED_PATH = "Deleted";
        private const string OUTCOME_NOT_FOUND_PATH = "Not Found";
        private const string INPUT_REMOTE_PATH_VAR_NAME = "Remote File Path";
        #endregion
        /// <summary>
        /// Two outcomes, whose names must match the strings RunSFtpStep returns.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                {
                    new OutcomeScenarioData(OUTCOME_DELETED_PATH),
                    new OutcomeScenarioData(OUTCOME_NOT_FOUND_PATH),
                };
            }
        }
        protected override ResultData RunSFtpStep(Rebex.Net.Sftp sftpClient, StepStartData data)
        {
            string remotePath = (string)data.Data[INPUT_REMOTE_PATH_VAR_NAME];
            // Checking first turns a missing file into a normal outcome instead of an error from
            // DeleteFile; any other failure from the client still propagates, and the base Run
            // closes the connection.
            if(!sftpClient.FileExists(remotePath))
            {
                return new ResultData(OUTCOME_NOT_FOUND_PATH);
            }
            sftpClient.DeleteFile(remotePath);
            return new ResultData(OUTCOME_DELETED_PATH);

        }
        public override string StepName
        {
            get
            {
                return "Delete File From SFTP Server";
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // The remote path input is added after the base inputs, so it is present whether
                // the connection settings come from the designer or from data.
                return new List<DataDescription>(base.InputData)
                {
                    new DataDescription(new QuameVex(typeof(string)), INPUT_REMOTE_PATH_VAR_NAME, false, false, false),
                }.ToArray();
            }
        }
    }
}
