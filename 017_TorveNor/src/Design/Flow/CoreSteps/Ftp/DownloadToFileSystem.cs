/*
 * Checks that a remote file exists on the FTP client handed in by the base step, then downloads it
 * to a local path. The result picks between the "found" and "not found" outcomes. The existence
 * check runs before the output path is validated, so a missing remote file returns "not found"
 * even when no output path was given. The output path is only required once the file is known to
 * exist.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using Rebex.Net;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.Ftp
{
	/// <summary>
	/// Flow step for downloading a file from an FTP server and saving it to a path on the local file system.
	/// Takes the "not found" path if the remote file does not exist.
	/// </summary>
	[Writable]
	[AutoRegisterStep("Download to File System", "Integration", "FTP" )]
	[ValidationRules]
	public class DownloadToFileSystem : BaseFtpStep
	{
		readonly Log log = new Log("FlowStep");

		private const string OUTCOME_FOUND_PATH = "found";
		private const string OUTCOME_NOT_FOUND_PATH = "not found";

		private const string INPUT_REMOTE_PATH_VAR_NAME = "Remote File Path";
		private const string INPUT_OUTPUT_FILEPATH_VAR_NAME = "Output File Path";

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// These outcome names are the same strings RunFtpStep returns in its ResultData,
				// so the two must stay in sync.
				return new OutcomeScenarioData[2]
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
				// Copies the base step's inputs and appends the two path inputs after them,
				// keeping the base inputs first.
				return new List<DataDescription>(base.InputData)
				{
					new DataDescription(typeof(string), INPUT_REMOTE_PATH_VAR_NAME, false, false, false),
					new DataDescription(typeof(string), INPUT_OUTPUT_FILEPATH_VAR_NAME, false, true, false)
				}.ToArray();
			}
		}

        protected override ResultData RunFtpStep(Rebex.Net.Ftp ftpClient, StepStartData data)
        {
			// Unlike the output path, the remote path is read without a presence or empty check.
			string remotePath = (string)data.Data[INPUT_REMOTE_PATH_VAR_NAME];

			bool fileExists = ftpClient.FileExists(remotePath);
			if (!fileExists)
			{
				return new ResultData(OUTCOME_NOT_FOUND_PATH); 
			}

			string outputFilePath;
			// A missing key and a null or empty value are treated alike. Both raise
			// BusinessRuleException instead of choosing an outcome.
			if (data.Data.ContainsKey(INPUT_OUTPUT_FILEPATH_VAR_NAME) && !string.IsNullOrEmpty((string)data.Data[INPUT_OUTPUT_FILEPATH_VAR_NAME]))
			{
				outputFilePath = (string)data.Data[INPUT_OUTPUT_FILEPATH_VAR_NAME];
			}
			else
			{
				throw new BusinessRuleException("Output File Path much be specified");
			}
			// The download runs only after both checks pass. The "found" outcome is returned only
			// if GetFile completes without throwing.
			ftpClient.GetFile(remotePath, outputFilePath);
			log.Debug("downloaded file '{0}') from '{1}'", outputFilePath, remotePath);

			return new ResultData(OUTCOME_FOUND_PATH);
        }

        public override string StepName
		{
			get
			{
				return "Get File From FTP Server and Save to Disk";
			}
		}
	}
}
