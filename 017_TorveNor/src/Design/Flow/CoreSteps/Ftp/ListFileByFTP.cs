/*
 * Lists the entries at a remote path on an FTP server and returns them as an FTPFileInfo array
 * under the "Files" output. This step has a single "Done" outcome, so every run that does not
 * throw ends there, whether or not entries were found. RunFtpStep's output name must match the one
 * declared in OutcomeScenarios.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;
using System.Linq;
using Rebex.Net;
using TorveNor.Design.Flow.CoreSteps.SFtp;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.Ftp
{
	/// <summary>
	/// Flow step for listing the files and folders at a remote path on an FTP server.
	/// </summary>
	[Writable]
	[AutoRegisterStep("List Remote Files (FTP)", "Integration", "FTP" )]
	[ValidationRules]
	public class ListFileByFTP : BaseFtpStep
	{
		private const string DONE_PATH = "Done";

		private const string OUTPUT_LIST_VAR_NAME = "Files";

		private const string INPUT_REMOTE_PATH_VAR_NAME = "Remote Path";

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get 
			{
				// The single outcome declares "Files" as an FTPFileInfo collection. RunFtpStep
				// must store its array under the same name.
				return new OutcomeScenarioData[1]
				{
					new OutcomeScenarioData(DONE_PATH, new DataDescription
						[]{new DataDescription(new QuameVex(typeof(FTPFileInfo)),
							OUTPUT_LIST_VAR_NAME, true, true, false) }),
				};
			}
		}

		protected override ResultData RunFtpStep(Rebex.Net.Ftp ftpClient, StepStartData data)
		{
			var remotePath = (string)data.Data[INPUT_REMOTE_PATH_VAR_NAME];

			var list = ftpClient.GetList(remotePath);
			List<FTPFileInfo> resultArray = new List<FTPFileInfo>();
			// A null listing is treated as empty, so "Files" is then an empty array rather than
			// null.
			if (list != null)
			{
				foreach (var item in list)
				{
					// Each entry's Name, IsDirectory, IsFile and Modified are copied as is, and
					// Length is stored as Size.
					resultArray.Add(new FTPFileInfo() 
					{ 
						Name = item.Name, 
						IsDirectory = item.IsDirectory, 
						IsFile = item.IsFile , 
						Modified = item.Modified, 
						Size = item.Length

					});
				}
			}
			
			return new ResultData(DONE_PATH, new Dictionary<string, object>()
			{
				{ OUTPUT_LIST_VAR_NAME, resultArray.ToArray() }
			});
		}

		public override string StepName
		{
			get
			{
				return "List Remote Files from FTP Server";
			}
		}

		public override DataDescription[] InputData
		{
			get
			{
				// Appends the remote path input after whatever inputs the base step declares.
				return new List<DataDescription>(base.InputData)
				{
					 new DataDescription(new QuameVex(typeof(string)), INPUT_REMOTE_PATH_VAR_NAME, false, false, false)
				}.ToArray();
			}
		}
	}
}
