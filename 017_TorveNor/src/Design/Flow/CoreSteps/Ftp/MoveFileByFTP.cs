/*
 * Moves a file within the FTP server by renaming it from a source path to a destination path.
 * Failures from the rename are caught and sent to the "Error" outcome, with the exception text as
 * that outcome's output. A rename failure therefore chooses an outcome instead of throwing. A
 * successful rename returns "Moved".
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using Rebex.Net;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps.Ftp
{
	/// <summary>
	/// Flow step for moving a file from one place in FTP to another. This step works something like a "move" step. 
	/// </summary>
	[Writable]
	[AutoRegisterStep("Move File by FTP", "Integration", "FTP")]
	[ValidationRules]
	public class MoveFileByFTP : BaseFtpStep
	{
		private const string OUTCOME_MOVED_PATH = "Moved";
		private const string INPUT_REMOTE_TO_PATH_VAR_NAME = "Remote Destination File Path";
		private const string INPUT_REMOTE_FROM_PATH_VAR_NAME = "Remote Source File Path";

		/// <summary>
		/// Used both as the name of the error outcome and as the name of its single string output.
		/// </summary>
		private const string ERROR = "Error";

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] 
				{
					new OutcomeScenarioData(ERROR, new DataDescription[1] { new DataDescription(new QuameVex(typeof(string)), ERROR, false, false, false )}),
					new OutcomeScenarioData(OUTCOME_MOVED_PATH)
				};
			}
		}

		protected override ResultData RunFtpStep(Rebex.Net.Ftp ftpClient, StepStartData data)
		{
			// Both paths are read before the try block, so exceptions raised while reading them
			// are not turned into the Error outcome.
			var remoteFrom = (string)data.Data[INPUT_REMOTE_FROM_PATH_VAR_NAME];
			var remoteTo = (string)data.Data[INPUT_REMOTE_TO_PATH_VAR_NAME];

			try
			{
				// The move is done as a server-side rename, so no file data passes through the
				// client.
				ftpClient.Rename(remoteFrom, remoteTo);
			}
			catch(Exception ex)
			{
				// ex.ToString() gives the exception type, message and stack trace, not just the
				// message.
				return new ResultData(ERROR, new Dictionary<string, object>()
				{
					{ERROR,ex.ToString() }
				});
			}

			return new ResultData(OUTCOME_MOVED_PATH);
		}

		public override string StepName
		{
			get
			{
				return "Move File in FTP Server";
			}
		}

		public override DataDescription[] InputData
		{
			get
			{
				// Declares the destination path before the source path, after the base step's
				// inputs.
				return new List<DataDescription>(base.InputData)
				{
					 new DataDescription(typeof(string), INPUT_REMOTE_TO_PATH_VAR_NAME, false, false, false),
					 new DataDescription(typeof(string), INPUT_REMOTE_FROM_PATH_VAR_NAME, false, false, false)
				}.ToArray();
			}
		}
	}
}
