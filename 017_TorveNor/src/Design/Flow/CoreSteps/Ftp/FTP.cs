/*
 * Holds proxy connection settings and defines two workflow steps that act on a remote FTP server
 * through a Rebex Ftp client: one creates a directory and one deletes a file. Each step reads its
 * remote path from the step input data under a named key, which it declares by appending to the
 * base class's input list. Each step then returns a ResultData naming one of the outcomes it lists
 * in OutcomeScenarios.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;

using System.Collections.Generic;
using System.Linq;
using Rebex.Net;
using System.IO;

namespace TorveNor.Design.Flow.CoreSteps.Ftp
{
	public class ProxyInfo
	{
		/// <summary>
		/// Convenience overload that chains to the full constructor with basic auth off and both
		/// credentials null.
		/// </summary>
		public ProxyInfo(string server, int port) : this(server, port, false, null, null)
		{

		}


		public ProxyInfo(string server, int port, bool useBasicAuth, string userName, string password)
		{
			this.ServerName = server;
			this.Port = port;
			this.UseBasicAuth = useBasicAuth;
			this.UserName = userName;
			this.Password = password;
		}

		public string ServerName { get; set; }
		public int Port { get; set; }
		public bool UseBasicAuth { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
	}

	[Writable]
	[ValidationRules]
	[AutoRegisterStep("Create Remote FTP Directory", "Integration", "FTP")]
	public class CreateFolderByFTP : BaseFtpStep
	{
		/// <summary>
		/// The name returned by RunFtpStep must match this declared scenario for the outcome to
		/// line up with the step's listed paths.
		/// </summary>
		private const string DONE_PATH = "Done";
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData(DONE_PATH)
				};
			}
		}

		/// <summary>
		/// Must be the same key that InputData declares, so the lookup in RunFtpStep finds the
		/// value the flow supplied.
		/// </summary>
		private const string INPUT_REMOTE_PATH_VAR_NAME = "Remote Path";
		protected override ResultData RunFtpStep(Rebex.Net.Ftp ftpClient, StepStartData data)
		{
			// The cast fails if the flow maps a non-string value to this input.
			var remoteFilePath = (string)(data.Data[INPUT_REMOTE_PATH_VAR_NAME]);
			// Nothing checks whether the folder already exists first, so whatever the client does
			// for an existing path reaches the caller unchanged.
			ftpClient.CreateDirectory(remoteFilePath);
			return new ResultData(DONE_PATH);
		}

		public override string StepName
		{
			get
			{
				return "Create Remote FTP Directory";
			}
		}

		public override DataDescription[] InputData
		{
			get
			{
				// Starts from a copy of the base step's inputs so they stay first and this step's
				// path is appended after them.
				var inputData = new List<DataDescription>(base.InputData);
				inputData.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_REMOTE_PATH_VAR_NAME, false, false));
				return inputData.ToArray();
			}
		}
	}

	[Writable]
	[ValidationRules]
	[AutoRegisterStep("Delete File by FTP", "Integration", "FTP")]
	public class DeleteFileByFTP : BaseFtpStep
	{
		private const string OUTCOME_DELETED_PATH = "Deleted";
		private const string OUTCOME_NOT_FOUND_PATH = "Not Found";
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData(OUTCOME_DELETED_PATH),
					new OutcomeScenarioData(OUTCOME_NOT_FOUND_PATH)
				};
			}
		}

		private const string INPUT_REMOTE_PATH_VAR_NAME = "Remote File Path";
		protected override ResultData RunFtpStep(Rebex.Net.Ftp ftpClient, StepStartData data)
		{
			var remoteFilePath = (string)(data.Data[INPUT_REMOTE_PATH_VAR_NAME]);

			// Checking existence first turns a missing file into the "Not Found" outcome instead
			// of attempting a delete.
			if (ftpClient.FileExists(remoteFilePath))
			{
				ftpClient.DeleteFile(remoteFilePath);
				return new ResultData(OUTCOME_DELETED_PATH);
			}
			else
			{
				return new ResultData(OUTCOME_NOT_FOUND_PATH);
			}			
		}
		
		public override string StepName
		{
			get
			{
				return "Delete File From FTP Server";
			}
		}

		public override DataDescription[] InputData
		{
			get
			{

				var inputData = new List<DataDescription>(base.InputData);
				inputData.Add(new DataDescription((QuameVex)typeof(string), INPUT_REMOTE_PATH_VAR_NAME, false, false));
				return inputData.ToArray();
			}
		}
	}
}
