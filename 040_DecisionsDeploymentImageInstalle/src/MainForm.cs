/*
 * Installs a deployment image with a Windows Forms front end and a BackgroundWorker that does the
 * file and service work. Choosing an image file extracts it to a new temp folder and reads
 * manifest.json, and the install button is enabled only when the manifest's portal version matches
 * a fixed build. Clicking install validates the inputs, asks for confirmation and starts the
 * worker. The worker counts files, stops the instance services and then the main service, merges
 * the module list, copies folders, sets the deployment lock in Settings.xml and restarts the
 * services. The UI thread fills workFolderPath, Manifest and DecisionsPath before the worker reads
 * them, and RunWorkerCompleted deletes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Threading;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DeploymentImage;
using Newtonsoft.Json;


namespace Decisions.DeploymentImageInstaller
{
	public partial class MainForm : Form
	{
		#region members
		/// <summary>
		/// Main service name; each instance service adds "$" and the instance folder name to it.
		/// </summary>
		private const string SERVICE_HOST_MANAGER_SVC_NAME = "DranoFen";
		private string DeploymentImageFileName;
		private string DecisionsPath;
		/// <summary>
		/// Set by GetManifest to a random folder under the temp path, read by the worker and
		/// CopyFiles, and deleted in BackgroundWorker_RunWorkerCompleted.
		/// </summary>
		private string workFolderPath;
		/// <summary>
		/// Set by DisplayManifestInfo and later read on the worker thread by
		/// SetModulesToInstallOnStartup.
		/// </summary>
		private SupportDataExportable Manifest;
		#endregion

		#region MainForm
		public MainForm()
		{
			InitializeComponent();

			// The designer only sets WorkerReportsProgress and WorkerSupportsCancellation, so the
			// three worker events are wired here. ReportProgress throws unless
			// WorkerReportsProgress is true.
			this.backgroundWorker.DoWork += new DoWorkEventHandler(this.BackgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.BackgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);

		}
		#endregion

		#region BackgroundWorker
		/// <summary>
		/// Runs on a pool thread and talks to the UI only through ReportProgress. A percentage of 0
		/// or -1 adds text without moving the bar. No exception leaves the try block, and the
		/// finally block restarts services if the flag is still set.
		/// </summary>
		private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			bool shouldStartZALVOVEXIfExceptionOccurs = false;
			// Holds every instance folder name found in the image, so the finally block can try to
			// restart all of them.
			List<string> instances = new List<string>();

			try
			{
				backgroundWorker.ReportProgress(0, "Checking files\r\n");
				if (!Directory.Exists(DecisionsPath))
				{
					throw new Exception("Decisions Path does not exist at: " + DecisionsPath + ".");
				}
				if (!Directory.Exists(workFolderPath))
				{
					throw new Exception("Deployment File not opened properly at " + workFolderPath + ".");
				}
				backgroundWorker.ReportProgress(0, "Opening Deployment Image\r\n");

				int currentCount = 0;
				// If the image has no Instances folder, this throws before any service is touched,
				// and the catch reports it with no restart.
				var instancePaths = Directory.GetDirectories(Path.Combine(workFolderPath, "Instances")).ToList<string>();
				
				int totalCount = GetDirectoryCount(Path.Combine(workFolderPath, "Modules"));
				backgroundWorker.ReportProgress(0, $"Total Count After Modules: {totalCount}\r\n");

				totalCount += GetDirectoryCount(Path.Combine(workFolderPath, "Decisions.Local.CoreServicesDlls"));
				backgroundWorker.ReportProgress(0, $"Total Count After Decisions.Local.CoreServicesDlls: {totalCount}\r\n");

				// calculate total count and get instance names
				foreach (var instancePath in instancePaths)
				{
					backgroundWorker.ReportProgress(0, $"Processing Instance Path: {instancePath}\r\n");
					// The instance name is the last path segment; for "...\Instances\Control" it
					// is "Control".
					instances.Add(instancePath.Split(Path.DirectorySeparatorChar).Last<string>());

					totalCount += GetDirectoryCount(Path.Combine(instancePath, "CoreServicesDlls"));
					backgroundWorker.ReportProgress(0, $"Total Count After CoreServicesDlls: {totalCount}\r\n");

					totalCount += GetDirectoryCount(Path.Combine(instancePath, "CodeBucketsAssemblies"));
					backgroundWorker.ReportProgress(0, $"Total Count After CodeBucketsAssemblies: {totalCount}\r\n");

					totalCount += GetDirectoryCount(Path.Combine(instancePath, "CustomReferences"));
					backgroundWorker.ReportProgress(0, $"Total Count After CustomReferences: {totalCount}\r\n");

					totalCount += GetDirectoryCount(Path.Combine(instancePath, "ExternalServicesReferences"));
					backgroundWorker.ReportProgress(0, $"Total Count After ExternalServicesReferences: {totalCount}\r\n");

					totalCount += GetDirectoryCount(Path.Combine(instancePath, "InstanceDLLs"));
					backgroundWorker.ReportProgress(0, $"Total Count After InstanceDLLs: {totalCount}\r\n");

					totalCount += GetDirectoryCount(Path.Combine(instancePath, "ImportedObjects"));
					backgroundWorker.ReportProgress(0, $"Total Count After ServiceClientDlls: {totalCount}\r\n");
				}

				backgroundWorker.ReportProgress(0, $"Shutting down DranoFen...");
				// This is set before the services are stopped. From here on, a failure still
				// brings the server back up through the finally block.
				shouldStartZALVOVEXIfExceptionOccurs = true;
				// Returns only the instances that were running and were stopped. The main service
				// is not in this list.
				List<string> instancesToStart = ShutdownZALVOVEXServices(instances);

				backgroundWorker.ReportProgress(0, " done\r\n");

				// get list of modules and update modulesToInstallOnStartup
				SetModulesToInstallOnStartup();

				// Each CopyFiles result adds to currentCount, so the next call starts its progress
				// from the running total.
				currentCount += CopyFiles("", "Modules", Path.Combine(DecisionsPath, "modules"), currentCount, totalCount);
				currentCount += CopyFiles("", "Decisions.Local.CoreServicesDlls", Path.Combine(DecisionsPath, "modules", "Decisions.Local", "CoreServicesDlls"), currentCount, totalCount, true);

				// "Control" should be the only instance
				string currentInstance = "Control";
				currentCount += CopyFilesToInstance(currentInstance, totalCount);

				// The zip name is relative, so it resolves against the process's current
				// directory. UnzipFile does nothing when the zip is not there.
				string localDlls = Path.Combine(BaseDirectoryConstant.ContentRootDirectory, "styles");
				UnzipFile("styles.zip", localDlls);

				backgroundWorker.ReportProgress(-1, $"Setting deployment lock\r\n");
				string settingsFile = Path.Combine(DecisionsPath, "Settings.xml");
				string settings = File.ReadAllText(settingsFile);
				// If the tag exists, only the exact text "<DeploymentLockEnabled>false" is
				// flipped, and a value already true is left alone. Otherwise the tag is inserted
				// after every "</ServerType>", and nothing is added if that element is absent.
				if(settings.Contains("DeploymentLockEnabled"))
				{
					settings = settings.Replace("<DeploymentLockEnabled>false", "<DeploymentLockEnabled>true");
				} else
				{
					settings = settings.Replace("</ServerType>", "</ServerType>\r\n<DeploymentLockEnabled>true</DeploymentLockEnabled>");
				}
				File.WriteAllText(settingsFile, settings);

				// Restarts the main service and only the instances this run stopped.
				StartServiceHostManager(instancesToStart);

				// Cleared after a successful restart so the finally block does not start services
				// a second time.
				shouldStartZALVOVEXIfExceptionOccurs = false;
				backgroundWorker.ReportProgress(100, "Deployment Image Installed successfully!\r\n");
			}
			catch (Exception ex)
			{
				// A value of -1 leaves the progress bar where it was and only appends the message.
				backgroundWorker.ReportProgress(-1, "\r\nException:\r\n");
				backgroundWorker.ReportProgress(-1, ex.Message+"\r\n");
				if (ex.InnerException != null)
				{
					backgroundWorker.ReportProgress(-1, ex.InnerException.Message + "\r\n");
				}
			}
			finally
			{
				// This runs when anything after the shutdown failed, including the restart at the
				// end. StartServiceHostManager skips services that are already running or
				// starting, so passing every discovered instance is harmless. An exception thrown
				// here leaves DoWork.
				if (shouldStartZALVOVEXIfExceptionOccurs)
				{
					StartServiceHostManager(instances);
				}
			}
		}

		/// <summary>
		/// Copies one instance's folders from the image into Instances\&lt;instance&gt; under
		/// DecisionsPath and returns the number of files copied.
		/// </summary>
		private int CopyFilesToInstance(string currentInstance, int totalCount)
		{
			int currentCount = 0;
			string currentDir = Path.Combine(DecisionsPath, "Instances", currentInstance);

			currentCount = CopyFiles(currentInstance, "CodeBucketsAssemblies", Path.Combine(currentDir, "CodeBucketsAssemblies"), currentCount, totalCount);
			currentCount += CopyFiles(currentInstance, "CustomReferences", Path.Combine(currentDir, "CustomReferences"), currentCount, totalCount);
			currentCount += CopyFiles(currentInstance, "ExternalServicesReferences", Path.Combine(currentDir, "ExternalServicesReferences"), currentCount, totalCount);
			currentCount += CopyFiles(currentInstance, "InstanceDLLs", Path.Combine(currentDir, "InstanceDLLs"), currentCount, totalCount);
			currentCount += CopyFiles(currentInstance, "ServiceClientDlls", Path.Combine(currentDir, "ServiceClientDlls"), currentCount, totalCount);

			// The import folder is emptied and recreated on each run, so objects from an earlier
			// image do not remain beside the new ones.
			string dmiDir = Path.Combine(currentDir, "Import", "DeploymentImage");
			if (!Directory.Exists(dmiDir))
			{
				Directory.CreateDirectory(dmiDir);
			}
			else
			{
				Directory.Delete(dmiDir, true);
				Directory.CreateDirectory(dmiDir);
			}

			currentCount += CopyFiles(currentInstance, "ImportedObjects", dmiDir, currentCount, totalCount);
			File.WriteAllText(Path.Combine(dmiDir, "loginfo.txt"), WindowsIdentity.GetCurrent().Name);
			
			return currentCount;
		}

		/// <summary>
		/// Keeps the existing lines in order and appends the manifest module names not already
		/// listed. For file [A, B] and manifest [B, C] the result is [A, B, C]. Union also drops
		/// repeats, so [A, A] becomes [A]. Matching is case-sensitive, and a missing file throws
		/// FileNotFoundException after the services are stopped.
		/// </summary>
		private void SetModulesToInstallOnStartup()
		{
			List<string> dmiModules = Manifest.Modules.Select(m => m.ModuleName).ToList<string>();
			var modulesFile = Path.Combine(DecisionsPath, "ModulesToInstallOnStartup.txt");
			var modules = File.ReadAllLines(modulesFile);

			List<string> lnewModules = new List<string>();
			foreach (var module in modules)
			{
				lnewModules.Add(module);
				if (dmiModules.Contains(module))
				{
					dmiModules.Remove(module);
				}
			}

			List<string> newModuleList = lnewModules.Union(dmiModules).ToList();
			File.Delete(modulesFile);
			File.WriteAllLines(modulesFile, newModuleList);
		}

		/// <summary>
		/// Returns quietly if the zip is absent. File.GetAttributes throws if destPath does not
		/// exist, and when destPath is a file nothing is extracted.
		/// </summary>
		private void UnzipFile(string srcZipName, string destPath)
		{
			if (!File.Exists(srcZipName))
			{
				return;
			}

			var attr = File.GetAttributes(destPath);
			if (attr.HasFlag(FileAttributes.Directory))
			{
				ZipUtilities.UnzipFile(new FileInfo(srcZipName), new DirectoryInfo(destPath));
			}
		}

		/// <summary>
		/// An empty instanceName drops out of Path.Combine, so the source becomes
		/// workFolderPath\Instances\srcDir. A missing or empty source returns 0 with no copy and no
		/// error. The returned count includes files in subfolders even when copySubDirs is false.
		/// For example, with currentCount 30, fileCount 30 and totalCount 120, the bar goes to 25
		/// before the copy and 50 after it.
		/// </summary>
		private int CopyFiles(string instanceName, string srcDir, string destPath, int currentCount, int totalCount, bool copySubDirs = false)
		{
			var src = Path.Combine(workFolderPath, "Instances", instanceName, srcDir);
			int fileCount = GetDirectoryCount(src);
			if (fileCount < 1)
			{
				return 0;
			}
			backgroundWorker.ReportProgress((int)(Math.Floor(((float)currentCount / (float)totalCount) * 100)), $"{destPath}: Copying {fileCount.ToString()} files...");

			CopyDirectory(src, destPath, copySubDirs);
			backgroundWorker.ReportProgress((int)(Math.Floor((((float)(currentCount + fileCount)) / (float)totalCount) * 100)), " done\r\n");

			return fileCount;
		}

		/// <summary>
		/// Existing destination files are overwritten, and destination files that are not in the
		/// source are kept. The recursive call uses the default copySubDirs of true, so once one
		/// level recurses, every deeper level is copied too.
		/// </summary>
		private void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs = true)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			DirectoryInfo[] dirs = dir.GetDirectories();

			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
			}

			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(destDirName, file.Name);
				file.CopyTo(temppath, true);
			}

			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					CopyDirectory(subdir.FullName, temppath);
				}
			}
		}

		/// <summary>
		/// Counts files at all depths and not folders. A folder with 2 files and one subfolder
		/// holding 3 files gives 5, and a missing path gives 0.
		/// </summary>
		private int GetDirectoryCount(string path)
		{
			if (Directory.Exists(path))
			{
				int fileCount = Directory.GetFiles(path).Length;
				foreach (var dir in Directory.GetDirectories(path))
				{
					fileCount += GetDirectoryCount(dir);
				}
				return fileCount;
			}
			return 0;
		}

		/// <summary>
		/// Raised on the UI thread that called RunWorkerAsync, so the controls can be updated
		/// directly. Negative values keep the bar unchanged and values above 100 are capped at 100.
		/// </summary>
		private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage >= 0 && e.ProgressPercentage <= 100)
			{
				this.progressBar.Value = e.ProgressPercentage;
			}
			else if (e.ProgressPercentage > 100)
			{
				this.progressBar.Value = 100;
			}

			if (e.UserState != null)
			{
				this.txtOutput.Text += e.UserState.ToString();
			}
		}

		/// <summary>
		/// Errors while deleting the temp folder are swallowed. Clearing the path leaves the
		/// install button disabled, so the user must browse to an image again, which extracts a new
		/// work folder.
		/// </summary>
		private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				if(Directory.Exists(workFolderPath))
				{
					Directory.Delete(workFolderPath, true);
				}
			}
			catch (Exception)
			{
			}

			txtImageFilePath.Text = "";
		}
		#endregion

		#region UI Controls
		private void btnInstall_Click(object sender, EventArgs e)
		{
			// The button is disabled before validation, so each early return leaves it off until
			// DisplayManifestInfo enables it again. This also stops a second RunWorkerAsync while
			// the worker is busy, which would throw.
			btnInstall.Enabled = false;

			DeploymentImageFileName = txtImageFilePath.Text;
			if (String.IsNullOrEmpty(DeploymentImageFileName))
			{
				MessageBox.Show("Deployment Image File cannot be blank.");
				return;
			}
			if (!File.Exists(DeploymentImageFileName))
			{
				MessageBox.Show("Deployment Image file does not exist.");
				return;
			}

			// Read here on the UI thread because the worker must not read the text box.
			DecisionsPath = txtDecisionsPath.Text;
			if (String.IsNullOrEmpty(DecisionsPath))
			{
				MessageBox.Show("Decisions Path cannot be blank.");
				return;
			}
			if (!Directory.Exists(DecisionsPath))
			{
				MessageBox.Show("Decisions Path does not exist at " + DecisionsPath +".");
				return;
			}

			DialogResult dlgresult = MessageBox.Show("Warning: This operation will stop and restart the DranoFen Service on this machine.  Continue?",
				"IMPORTANT WARNING",
				MessageBoxButtons.YesNo
				);
			if (dlgresult != DialogResult.Yes)
			{
				return;
			}

			this.backgroundWorker.RunWorkerAsync();
		}

		private void btnBrowseDecisionsPath_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog openFile = new FolderBrowserDialog();
			openFile.SelectedPath = txtDecisionsPath.Text;
			if (openFile.ShowDialog() == DialogResult.OK)
			{
				txtDecisionsPath.Text = openFile.SelectedPath;
			}
		}

		/// <summary>
		/// Cancelling the dialog leaves the previous selection, Manifest and work folder as they
		/// were.
		/// </summary>
		private void btnBrowseImageFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFile = new OpenFileDialog()
			{
				FileName = txtImageFilePath.Text
			};
			if (openFile.ShowDialog() == DialogResult.OK)
			{
				txtImageFilePath.Text = openFile.FileName;

				// display some data from manifest.json
				DisplayManifestInfo();
			}
		}

		// if image file is selected, pulls the manifest.json out and displays it.
		//   also checks the decisions versions as a sanity check.
		private void DisplayManifestInfo()
		{
			// GetManifest throws when the file is missing, and that exception is not caught in
			// this method. On a null manifest the button state and manifest text are left
			// unchanged.
			Manifest = GetManifest(txtImageFilePath.Text);
			if (Manifest == null)
			{
				return;
			}

			// match up to the patch level
			var currentPortalBuild = Manifest.PortalVersion.Substring(0, Manifest.PortalVersion.LastIndexOf('.'));
			var PortalVersionEndPoint = "7.3.0.67667";
			var installerPortalBuild = PortalVersionEndPoint.Substring(0, PortalVersionEndPoint.LastIndexOf('.'));

			btnInstall.Enabled = installerPortalBuild.Equals(currentPortalBuild);

			txtManifest.Text = "";
			StringBuilder rs = new StringBuilder();
			// This is the creation time of the image file on this disk, not a value from the
			// manifest.
			rs.Append($"Creation Date: {File.GetCreationTime(txtImageFilePath.Text)}\r\n");
			rs.Append($"Originating Server Name: {Manifest.ServerName}\r\n");
			rs.Append($"Originating ZenriVia: {Manifest.PortalVersion}\r\n");
			rs.Append($"Destination ZenriVia: {PortalVersionEndPoint}\r\n");
			if (!btnInstall.Enabled)
			{
				rs.Append($"Image installation disabled due to version difference.\r\n");
			}
			txtManifest.Text = rs.ToString();
		}

		// opens and retrieves the manifest
		private SupportDataExportable GetManifest(string deploymentFile)
		{

			if (!File.Exists(deploymentFile))
			{
				throw new Exception("Deployment File does not exist.");
			}

			// Each selection extracts to a new random folder and repoints workFolderPath. The only
			// caller passes the same text box value that is unzipped below.
			workFolderPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			ZipUtilities.UnzipFile(new FileInfo(txtImageFilePath.Text), new DirectoryInfo(workFolderPath));

			// get the manifest
			var manifestFile = Path.Combine(workFolderPath, "manifest.json");
			if (!File.Exists(manifestFile))
			{
				MessageBox.Show("Manifest file not found.  Please select a complete Deployment Image file.");
				return null;
			}

			string manifest = File.ReadAllText(manifestFile);
			// This local shadows the field, which the caller sets from the return value.
			SupportDataExportable Manifest = null;
			try
			{
				// Parse errors are swallowed so that bad JSON and a null result both reach the
				// single message below.
				Manifest = JsonConvert.DeserializeObject<SupportDataExportable>(manifest);
			}
			catch (Exception)
			{

			}
			if (Manifest == null)
			{
				MessageBox.Show("Could not read Deployment Image contents.  Please select a complete Deployment Image file.");
				return null;
			}

			return Manifest;
		}
		#endregion

		#region Non-UI Stuff
		// start the DranoFen and all instances
		public void StartServiceHostManager(List<string> InstanceNames)
		{
			// The main server is started before the instances. ShutdownZALVOVEXServices stops them in
			// the reverse order.
			this.StartServiceHostManager("");
			foreach (string instanceName in InstanceNames)
			{
				this.StartServiceHostManager(instanceName);
			}

		}

		/// <summary>
		/// Starts the service only if it exists and is neither running nor starting, and does not
		/// wait for it to reach Running.
		/// </summary>
		public void StartServiceHostManager(String InstanceName)
		{
			String ServiceName = SERVICE_HOST_MANAGER_SVC_NAME;
			if (!string.IsNullOrEmpty(InstanceName))
			{
				// Instance services are named "DranoFen$<instance>", for example
				// "DranoFen$Control".
				ServiceName = SERVICE_HOST_MANAGER_SVC_NAME + "$" + InstanceName;
			}

			ServiceController svcZalvovexController = this.GetServiceContoler(ServiceName);
			if (svcZalvovexController != null && svcZalvovexController.Status != ServiceControllerStatus.Running && svcZalvovexController.Status != ServiceControllerStatus.StartPending)
			{
				svcZalvovexController.Start();
			}
		}

		/// <summary>
		/// Reading DisplayName throws InvalidOperationException when no service has that name, so
		/// null here means the service is not installed.
		/// </summary>
		public ServiceController GetServiceContoler(String serviceName)
		{
			ServiceController serviceController = new ServiceController(serviceName);

			try
			{
				var content = serviceController.DisplayName;
			}
			catch (InvalidOperationException)
			{
				return null;
			}

			return serviceController;
		}

		/// <summary>
		/// Returns once a stop has been requested or the service is already stopping or stopped. It
		/// does not wait for Stopped, which the callers do. If Stop fails, it reports, waits 500 ms
		/// and tries again, and a second failure is rethrown.
		/// </summary>
		private void TryToStopService(ServiceController service)
		{
			int count = 1;
			while (true)
			{
				service.Refresh();

				if ((service.Status == ServiceControllerStatus.Stopped) || (service.Status == ServiceControllerStatus.StopPending))
				{
					break;
				}

				try
				{
					service.Stop();
					break;
				}
				catch (Exception)
				{
					backgroundWorker.ReportProgress(-1, "Error trying to stop service.\r\n");
					if (count == 2)
					{
						throw;
					}
					Thread.Sleep(500);
				}
				count++;
			}
		}
		// shut down all the instances, then zalvovex
		public List<string> ShutdownZALVOVEXServices(List<string> InstanceNames)
		{
			// Only services in the Running state are stopped. Each stop waits up to one minute.
			// Any failure is wrapped and thrown, leaving services stopped so far for DoWork's
			// finally block to restart.
			ServiceController svcZalvovexController = this.GetServiceContoler(SERVICE_HOST_MANAGER_SVC_NAME);
			List<String> InstancesStopped = new List<string>();

			//KNOCK OUT ONLY RUNNING	
			foreach (string instanceName in InstanceNames)
			{
				ServiceController serviceContoler = GetServiceContoler(SERVICE_HOST_MANAGER_SVC_NAME + "$" + instanceName);
				if (serviceContoler != null && serviceContoler.Status == ServiceControllerStatus.Running)
				{
					try
					{
						TryToStopService(serviceContoler);
					}
					catch (Exception ex)
					{
						backgroundWorker.ReportProgress(-1, $"error stopping ZALVOVEX service: {ex.Message}\r\n");
						throw new Exception("error stopping ZALVOVEX service", ex);
					}
					try
					{
						serviceContoler.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
						InstancesStopped.Add(instanceName);
					}
					catch (System.ServiceProcess.TimeoutException ex)
					{
						backgroundWorker.ReportProgress(-1, $"timeout waiting for ZALVOVEX service to stop: {ex.Message}\r\n");
						throw new Exception("timeout waiting for ZALVOVEX service to stop", ex);
					}
					catch (Exception ex)
					{
						backgroundWorker.ReportProgress(-1, $"error waiting for ZALVOVEX service to stop: {ex.Message}\r\n");
						throw new Exception("error waiting for ZALVOVEX service to stop", ex);
					}
				}
			}

			//KNOCKOUT THE ACTUAL ZALVOVEX RUNNING
			if (svcZalvovexController != null && svcZalvovexController.Status == ServiceControllerStatus.Running)
			{
				try
				{
					TryToStopService(svcZalvovexController);
				}
				catch (Exception ex)
				{
					backgroundWorker.ReportProgress(-1, $"error stopping ZALVOVEX service: {ex.Message}\r\n");
					throw new Exception("error stopping ZALVOVEX service", ex);
				}
				try
				{
					svcZalvovexController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
				}
				catch (System.ServiceProcess.TimeoutException ex)
				{
					backgroundWorker.ReportProgress(-1, $"timeout waiting for ZALVOVEX service to stop: {ex.Message}\r\n");
					throw new Exception("timeout waiting for ZALVOVEX service to stop", ex);
				}
				catch (Exception ex)
				{
					backgroundWorker.ReportProgress(-1, $"error waiting for ZALVOVEX service to stop: {ex.Message}\r\n");
					throw new Exception("error waiting for ZALVOVEX service to stop", ex);
				}
			}

			return InstancesStopped;
		}
		#endregion
	}
}
