/*
 * Exercises platform services end to end on the running server: exporting a folder and importing
 * it elsewhere, auditing a rename, folder paths over REST, reading logs through the log data
 * source, a profiled flow, and mailing a notification through SMTP to a local receiver. Each test
 * works either in-process under a registered system user context or over HTTP with a session from
 * Login, and some tests use both. Folders and markers carry fresh GUIDs in their names, so
 * repeated runs do not find each other's objects. The mail test changes the shared mail settings
 * and restores them in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using DataRow = System.Data.DataRow;
using System.Threading;
using System.Text.Json;
using System.Threading.Tasks;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities.Notification;
using TorveNor.Utilities.Profiler;
using SmtpReceiver;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class AuditLogsMailTests
	{
		private readonly ServerFixture server;

		public AuditLogsMailTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Logs in with a REST GET and returns LoginUserResult.SessionValue from the JSON reply,
		/// which later calls pass as SessionId. The call blocks on .Result.
		/// </summary>
		private static string Login(HttpClient client, string baseUrl)
		{
			string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
			return JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
		}

		/// <summary>
		/// A folder holding a flow and a rule is exported with its contents to a zip file, the file is
		/// imported into another folder (every object in it), and the imported flow runs from there;
		/// exporting an id that is no entity is refused through /REST (ImportExportService.ExportEntity).
		/// </summary>
		[Fact]
		public void AFolderIsExportedToAFileImportedElsewhereAndItsFlowRuns()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				IConfigurationStorageService storage = ConfigurationStorageService.Instance;
				// The source and target are separate new subfolders of "COMPONENTS FOLDER", so
				// after the import the target holds only what was imported.
				string source = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Export Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				string target = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Import Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");

				Flow flow = new Flow("Export Test Flow");
				flow.Id = SequentialGuid.NewGuid().ToString();
				FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
				// The Replace step reads the flow data "Text" and replaces "here" with "there".
				FlowStep replace = flow.AddStep(new FlowStep(new InvokeMethodStep(typeof(StringSteps).FullName, nameof(StringSteps.ReplaceText), null)) { Name = "Replace" });
				replace.AddInputMapping(new SelectValueInputMapping { InputDataName = "source", DataPath = "Text" });
				replace.AddInputMapping(new ConstantInputMapping { InputDataName = "toReplace", Value = "here" });
				replace.AddInputMapping(new ConstantInputMapping { InputDataName = "replaceWith", Value = "there" });
				// The end step returns "Result" from the flow data "Replace_Output", the name
				// under which the step named Replace leaves its output.
				FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
				(end.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription { Name = "Result", Type = new QuameVex(typeof(string)), FlowDataName = "Replace_Output" } };
				// The start step's outcome is named "done" in lower case, while the method step's
				// outcome is "Done"; the connections must use these exact names.
				flow.AddStepConnection(start, "done", 0, replace, 0);
				flow.AddStepConnection(replace, "Done", 0, end, 0);
				// The registration is created with the flow's own id in the source folder, and the
				// serialized flow is then saved into it as its content.
				string flowId = storage.CreateFlowWithId(system, flow.Id, source, flow.Name);
				storage.SaveWithHistory(system, storage.GetByID(system, flowId), ObjectGraphSerializer.Serialize(flow), null, null);

				Rule rule = new Rule { Id = SequentialGuid.NewGuid().ToString(), Name = "Export Test Rule" };
				// The rule takes one decimal input named "Number". Its Greater Than step is
				// anchored on that input and compares it with the constant 10.
				rule.InputData = new[] { new DataDescription(typeof(decimal), "Number", false) };
				RuleStep greaterThan = new RuleStep(new InvokeMethodRuleStep(typeof(NumberSteps).FullName, nameof(NumberSteps.GreaterThan), "Greater Than"));
				greaterThan.ParentGroupId = rule.GetRootStep().Id;
				greaterThan.AnchorData = rule.InputData[0].CloneData();
				rule.AddStep(greaterThan);
				greaterThan.SetMappingByPath("Number");
				greaterThan.AddInputMapping(new ConstantInputMapping { InputDataName = "value2", Value = 10m });
				string ruleId = storage.CreateRuleWithId(system, rule.Id, source, rule.Name);
				storage.SaveWithHistory(system, storage.GetByID(system, ruleId), ObjectGraphSerializer.Serialize(rule), null, null);

				// Passing true takes the folder's contents along, which here are the flow and the
				// rule.
				FileData export = ImportExportService.Instance.ExportEntities(system, new[] { source }, true, null, false, false);
				string file = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid() + ".zip");
				File.WriteAllBytes(file, export.Contents);

				ImportResult result = ImportExportService.Instance.Import(system, new[] { new FileData(Path.GetFileName(file), File.ReadAllBytes(file)) }, target, ImportOptions.ImportAllInCurrentFolder);
				// The zip is read back into memory for the import, so the temporary file can be
				// deleted right away.
				File.Delete(file);
				// A null error list counts as no errors.
				Assert.Empty(result.Errors ?? new string[0]);

				// Listed as the portal lists it, in a request of its own.
				ElementRegistration[] imported = Task.Run(() => storage.FindConfigurationsInFolder(system, target, ElementType.Flow)).Result;
				// The flow and rule are found in the target under their original ids, so the
				// import keeps the element ids.
				Assert.Contains(imported, e => e.ComponentRegistrationId == flowId);
				Assert.Contains(Task.Run(() => storage.FindConfigurationsInFolder(system, target, ElementType.Rule)).Result, e => e.ComponentRegistrationId == ruleId);

				// Starts the imported flow by id with "Text" set to "from here". The Replace step
				// turns that into "from there". The exception check comes first so that a failed
				// run shows its exception instead of a type mismatch.
				FlowExecutionStateInstruction instruction = FlowEngine.Start(FlowEngine.LoadFlowByID(flowId, false, true, false), new FlowStateData(new[] { new KeyValuePair<string, object>("Text", "from here") }), false, SequentialGuid.NewGuid().ToString()).GetInstructionForCurrentUser();
				Assert.Null((instruction as ExceptionResultInstruction)?.ExceptionValue);
				Assert.Equal("from there", DataPair.GetValue<string>(Assert.IsType<FlowCompletedInstruction>(instruction).ResultData, "Result"));
			}

			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				// A fresh GUID names no entity, and the export is answered with status 500 and a
				// "was not found" message.
				HttpResponseMessage refused = client.GetAsync(baseUrl + "/REST/ImportExportService/ExportEntity?SessionId=" + Login(client, baseUrl) + "&entityID=" + Guid.NewGuid() + "&includeSubEntities=true&moduleName=&requiresApproval=false&changedEntitiesOnly=false&outputtype=JSON").Result;
				Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
				Assert.Contains("was not found", refused.Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>
		/// A folder is renamed and the change posted to the audit service; the audit messages of that
		/// folder (the "Get Audit Messages" step) list it with the account that made it, and an id that
		/// was never audited lists none.
		/// </summary>
		[Fact]
		public void AChangeIsAuditedAndListed()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folderId = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Audit Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				Folder folder = new ORM<Folder>().Fetch(folderId);
				string note = "Renamed to Audit Test " + Guid.NewGuid();
				// The new name is the note without its prefix. For example, the note "Renamed to
				// Audit Test X" gives the name "Audit Test X", so the listed note ties the audit
				// entry to this rename.
				folder.EntityName = note.Substring("Renamed to ".Length);
				new ORM<Folder>().Store(folder);
				AuditService.Instance.PostAudit(system, folder, ChangeType.Updated, note);

				AuditEntity audit = null;
				// Polls every 200 ms for up to 30 s until an entry with this note is listed, so an
				// entry that is written a little later still passes.
				for (DateTime until = DateTime.Now.AddSeconds(30); audit == null && DateTime.Now < until; Thread.Sleep(200))
				{
					audit = Task.Run(() => AuditSteps.GetAuditMessages(typeof(Folder).FullName, folderId)).Result.FirstOrDefault(a => a.Notes == note);
				}
				Assert.NotNull(audit);
				Assert.Equal(ChangeType.Updated, audit.TypeOfChange);
				// An id that was never audited lists an empty result, not null.
				Assert.Empty(AuditSteps.GetAuditMessages(typeof(Folder).FullName, Guid.NewGuid().ToString()));
			}
		}

		/// <summary>
		/// A folder with a subfolder is renamed (FolderService.SetNameAndDescription) and both give
		/// the new name through /REST (FolderService.GetByID and GetFolderPath); the subfolder,
		/// exported and imported into another folder, gets that folder's path and the next level.
		/// </summary>
		[Fact]
		public void FolderPathsFollowARenameAndAnImport()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			// The parent is created under one name and then renamed to this one, so paths that end
			// in this name show that the rename was followed.
			string name = "Path Test " + Guid.NewGuid();
			string parent, child;
			using (UserContextHolder.Register(system))
			{
				parent = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Path Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				child = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Sub", null, parent);
				FolderService.Instance.SetNameAndDescription(system, parent, name, null);
			}

			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				// A format template: {0} is the service method and {1} is the name of the id
				// parameter. For example, GetByID with id gives
				// ".../FolderService/GetByID?SessionId=...&outputtype=JSON&id=" followed by the
				// id.
				string rest = baseUrl + "/REST/FolderService/{0}?SessionId=" + Login(client, baseUrl) + "&outputtype=JSON&{1}=";
				// Expected path endings are "/name" for the parent and "/name/Sub" for the child.
				// EndsWith is used because the full path starts with the ancestors' names.
				foreach (var (id, path) in new[] { (parent, "/" + name), (child, "/" + name + "/Sub") })
				{
					string byId = client.GetStringAsync(string.Format(rest, "GetByID", "id") + id).Result;
					Assert.EndsWith(path, JsonDocument.Parse(byId).RootElement.GetProperty("GetByIDResult").GetProperty("FullPath").GetString());
					string folderPath = client.GetStringAsync(string.Format(rest, "GetFolderPath", "folderId") + id).Result;
					Assert.EndsWith(path, JsonDocument.Parse(folderPath).RootElement.GetProperty("GetFolderPathResult").GetString());
				}
			}

			using (UserContextHolder.Register(system))
			{
				Folder target = FolderService.Instance.GetByID(system, FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Import Path Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER"));
				// Only the child is exported, and it is imported into a new folder. It is then
				// found there by parent id and the name "Sub".
				FileData export = ImportExportService.Instance.ExportEntities(system, new[] { child }, true, null, false, false);
				Assert.Empty(ImportExportService.Instance.Import(system, new[] { new FileData("export.zip", export.Contents) }, target.FolderID, ImportOptions.ImportAllInCurrentFolder).Errors ?? new string[0]);
				Folder imported = FolderService.Instance.GetFolderByParentIDAndName(system, target.FolderID, "Sub");
				Assert.Equal(target.FullPath + "/Sub", imported.FullPath);
				// The imported folder sits one level below its new parent. For example, a target
				// at nesting level 1 gives an imported folder at level 2.
				Assert.Equal(target.NestingLevel + 1, imported.NestingLevel);
			}
		}

		/// <summary>
		/// A warning written to a log is read back through the "Current Logs" data source that the
		/// portal's log view lists, and its row's entity is fetched as the platform fetches a log entry;
		/// an unknown id fetches only the "Unknown" placeholder.
		/// </summary>
		[Fact]
		public void LogEntriesAreReadThroughTheLogDataSource()
		{
			Assert.Null(server.Failure);
			string marker = "Platform jobs log " + Guid.NewGuid();
			// The GUID in the marker makes the message unique, so Single below finds exactly this
			// entry.
			new Log("Platform Jobs Test").Warn(marker);

			LoggingDataSource source = new LoggingDataSource();
			// Exactly one row of the data source must carry this message; a missing or a repeated
			// row fails the test.
			DataRow row = source.GetData(null, null, null, 0).Rows.Cast<DataRow>().Single(r => marker.Equals(r["Message"]));
			Assert.Equal("Platform Jobs Test", row["Category"]);
			// The level column holds the enum member's name, here "Warn".
			Assert.Equal(nameof(LogSeverity.Warn), row["Level"]);

			IPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(typeof(LogEntry));
			// The row's entity id fetches the same log entry back through the fetcher registered
			// for LogEntry.
			Assert.Equal(marker, ((LogEntry)fetcher.GetPlatformEntity(source.GetEntities(row)[0].EntityID, typeof(LogEntry))).Message);
			// An unknown id does not give null; it gives an entry whose message is "Unknown".
			Assert.Equal("Unknown", ((LogEntry)fetcher.GetPlatformEntity(Guid.NewGuid().ToString(), typeof(LogEntry))).Message);
		}

		/// <summary>
		/// A flow profiled by its own profiling steps ("Start Thread Profile Session" before a text
		/// step, "End Thread Profile Session" after it) runs through the flow engine; the profile comes
		/// back as the end step's output and in the "Profiler Result" log. Ending a session when none
		/// runs is answered as such.
		/// </summary>
		[Fact]
		public void AProfiledFlowRunsAndItsProfileIsReadBack()
		{
			Assert.Null(server.Failure);
			// The GUID makes the session name unique, so it can be searched for in the profile
			// text and in the log.
			string session = "Platform Jobs Profile " + Guid.NewGuid();
			Flow flow = new Flow("Profile Test Flow");
			flow.Id = SequentialGuid.NewGuid().ToString();
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep begin = flow.AddStep(new FlowStep(new InvokeMethodStep(typeof(ThreadProfilingSteps).FullName, nameof(ThreadProfilingSteps.StartThreadProfileSession), null)) { Name = "Begin" });
			begin.AddInputMapping(new ConstantInputMapping { InputDataName = "name", Value = session });
			// The session runs for at most 5 minutes, ignores no call however short, profiles
			// every method and not only top-level service methods, and writes its result to the
			// log when it ends.
			begin.AddInputMapping(new ConstantInputMapping { InputDataName = "maxLengthInMin", Value = 5 });
			begin.AddInputMapping(new ConstantInputMapping { InputDataName = "ignoreBelowMilliseconds", Value = 0 });
			begin.AddInputMapping(new ConstantInputMapping { InputDataName = "onlyProfileTopLevelServiceMethods", Value = false });
			begin.AddInputMapping(new ConstantInputMapping { InputDataName = "endBehavior", Value = ThreadProfileEndBehavior.WriteToLog });
			FlowStep replace = flow.AddStep(new FlowStep(new InvokeMethodStep(typeof(StringSteps).FullName, nameof(StringSteps.ReplaceText), null)) { Name = "Replace" });
			// "profiled" with "pro" removed gives "filed". The step only provides some work to
			// profile.
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "source", Value = "profiled" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "toReplace", Value = "pro" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "replaceWith", Value = "" });
			FlowStep finish = flow.AddStep(new FlowStep(new InvokeMethodStep(typeof(ThreadProfilingSteps).FullName, nameof(ThreadProfilingSteps.EndThreadProfileSession), null)) { Name = "Finish" });
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			(end.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription { Name = "Profile", Type = new QuameVex(typeof(string)), FlowDataName = "Finish_Output" } };
			// Order of the steps: Start, Begin, Replace, Finish, End. The end step returns the
			// Finish step's output as "Profile".
			flow.AddStepConnection(start, "done", 0, begin, 0);
			flow.AddStepConnection(begin, "Done", 0, replace, 0);
			flow.AddStepConnection(replace, "Done", 0, finish, 0);
			flow.AddStepConnection(finish, "Done", 0, end, 0);

			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
				ConfigurationStorageService.Instance.SaveWithHistory(new SystemUserContext(), ConfigurationStorageService.Instance.GetByID(new SystemUserContext(), elementId), ObjectGraphSerializer.Serialize(flow), null, null);
				// The flow is loaded and run by the id under which it was just stored in
				// "COMPONENTS FOLDER".
				FlowExecutionStateInstruction instruction = FlowEngine.Start(FlowEngine.LoadFlowByID(flow.Id, false, true, false), new FlowStateData(), false, SequentialGuid.NewGuid().ToString()).GetInstructionForCurrentUser();
				Assert.Null((instruction as ExceptionResultInstruction)?.ExceptionValue);
				string profile = DataPair.GetValue<string>(Assert.IsType<FlowCompletedInstruction>(instruction).ResultData, "Profile");
				// The label's padding must match the profile text exactly.
				Assert.Contains("Session:      " + session, profile);
				Assert.Contains(Log.GetLogs(), e => e.Category == "Profiler Result" && e.Message.Contains(session));
			}
			// Called after the flow's session has ended; with no session running, the method
			// returns a message and does not throw.
			Assert.Equal("No Thread Session In Progress", ThreadProfilingSteps.EndThreadProfileSession());
		}

		/// <summary>
		/// A notification sent by e-mail to the admin account goes through the platform's SMTP server
		/// setting to the stand-in receiver on loopback, where the message is read; a notification to
		/// an account that does not exist is refused.
		/// </summary>
		[Fact]
		public void ANotificationIsMailedThroughSmtpAndReadInTheReceiver()
		{
			Assert.Null(server.Failure);
			// The receiver writes every message it receives as a .eml file into this folder.
			string folder = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid());
			// The shared mail settings are kept here and put back in finally, so later tests see
			// them unchanged.
			MailSettings mail = Settings.GetSettings().Mail;
			using (Receiver receiver = new Receiver(folder))
			using (HttpClient client = new HttpClient())
			{
				// The sender of the platform's notification mails, as the portal settings set it.
				string baseUrl = Settings.GetSettings().PortalBaseUrl;
				// Sets the sender address over REST. The X-Envelope-From header checked below must
				// match it.
				Assert.Equal(HttpStatusCode.OK, client.GetAsync(baseUrl + "/REST/PortalSettings/SetDefaultEmailAddress?SessionId=" + Login(client, baseUrl) + "&emailAddress=platform@vendor.example&outputtype=JSON").Result.StatusCode);
				// Points the platform's SMTP server setting at the receiver's port on localhost.
				Settings.GetSettings().Mail = new MailSettings { SmtpServer = new SmtpServerSettings { ServerAddress = "localhost", Port = receiver.Port } };
				try
				{
					string subject = "Platform jobs mail " + Guid.NewGuid();
					NotificationService.Instance.SendNotificationToAccount(new SystemUserContext(), "admin@vendor.example", UserIdentifierType.EmailAddress, NotificationCommunicationType.Email, new NotificationMessage(subject, "<b>sent</b> by SMTP"));

					// Exactly one message must have arrived, and its full text, headers included,
					// is read.
					string message = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*.eml")));
					Assert.Contains("X-Envelope-From: <platform@vendor.example>", message);
					Assert.Contains("X-Envelope-To: <admin@vendor.example>", message);
					Assert.Contains("Subject: " + subject, message);
					Assert.Contains("<b>sent</b> by SMTP", message);

					// A notification to an account that does not exist throws LoggedException.
					Assert.Throws<LoggedException>(() => NotificationService.Instance.SendNotificationToAccount(new SystemUserContext(), "nobody-" + Guid.NewGuid() + "@vendor.example", UserIdentifierType.EmailAddress, NotificationCommunicationType.Email, new NotificationMessage("none", "none")));
					// Still one file, so the refused notification sent no mail.
					Assert.Single(Directory.GetFiles(folder, "*.eml"));
				}
				finally
				{
					Settings.GetSettings().Mail = mail;
					Directory.Delete(folder, true);
				}
			}
		}
	}
}
