/*
 * Builds the agent installer into the web host's agent folder by running the WiX candle and then
 * light tools. Work is skipped when the installer already exists, unless a rebuild is forced.
 */
using System;
using System.IO;
using System.Diagnostics;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Agent
{
	class AgentBuildHelper
	{

		public static void BuildInstaller(bool forceRebuild)
		{
			String destination = Path.Combine(Path.Combine(WebHostLocator.GetWebHostLocalPath(), "agent"), "Decisions.Agent.msi");

			// Deleting first makes the existence check below start a rebuild.
			if(forceRebuild && File.Exists(destination))
			{
				File.Delete(destination);
			}
			if(!File.Exists(destination))
			{
				// The key file and the host name are written into the agent folder before either
				// WiX tool runs.
				File.Copy(Path.Combine(BaseDirectoryConstant.BaseDirectory, "DecisionsPortalPublicKey.key"), Path.Combine(WebHostLocator.GetWebHostLocalPath(), @"agent\portalconnect.config"), true);
				File.WriteAllText(Path.Combine(WebHostLocator.GetWebHostLocalPath(), @"agent\portal.url"), Settings.GetSettings().HostName);
				Process CandleProcess = Process.Start(new ProcessStartInfo(Path.Combine(WebHostLocator.GetWebHostLocalPath(), @"tools\wix\candle.exe")) {Arguments = @"-out AgentInstaller.wixobj IAgentInstall.wxs", WorkingDirectory = Path.Combine(WebHostLocator.GetWebHostLocalPath(), @"agent")});
				// Waiting lets light find the .wixobj that candle writes; exit codes are not
				// checked, so a failing tool raises nothing here.
				CandleProcess.WaitForExit();
				
				Process LightProcess = Process.Start(new ProcessStartInfo(Path.Combine(WebHostLocator.GetWebHostLocalPath(), @"tools\wix\light.exe")) {Arguments = @"-out Decisions.Agent.msi AgentInstaller.wixobj", WorkingDirectory = Path.Combine(WebHostLocator.GetWebHostLocalPath(), @"agent")});
				LightProcess.WaitForExit();
			}
		} 
		
	}
}
