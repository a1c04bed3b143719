using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using RenroNix.Modules;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// The server as its Main starts it (boot against the PostgreSQL of Settings.xml, then the web
	/// host on the portal's address), once for the tests of the "Server" collection.
	/// </summary>
	public class ServerFixture
	{
		public readonly Exception Failure;

		private volatile Exception failure;

		public ServerFixture()
		{
			Thread server = new Thread(() =>
			{
				try { Program.Main(new string[0]); }
				catch (Exception e) { failure = e; }
			}) { IsBackground = true };
			server.Start();
			using (HttpClient client = new HttpClient())
			{
				for (DateTime until = DateTime.Now.AddMinutes(10); failure == null && DateTime.Now < until; Thread.Sleep(500))
				{
					try { client.GetAsync(Settings.GetSettings().PortalBaseUrl).Wait(); break; }
					catch (AggregateException) { }
				}
			}
			Failure = failure;
		}
	}

	/// <summary>
	/// The test classes that share the one server of <see cref="ServerFixture"/>.
	/// </summary>
	[CollectionDefinition("Server")]
	public class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}

	[Collection("Server")]
	public class BootTests
	{
		private readonly ServerFixture server;

		public BootTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Every boot step runs and the instance leaves the Starting state as Started.
		/// </summary>
		[Fact]
		public void TheBootRunsEveryStepAndTheInstanceStarts()
		{
			Assert.Null(server.Failure);
			Assert.Equal(InstanceStatus.Started, Settings.InstanceSettings.Status);
		}

		/// <summary>
		/// Through /REST/{Service}/{Method}: the installation's admin account logs in, and the session
		/// lists the system folder's subfolders, all the folders it may see and the cultures.
		/// </summary>
		[Fact]
		public void TheRestLoginGivesASessionThatListsFolders()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

				string listing = client.GetStringAsync(baseUrl + "/REST/FolderService/GetSubFolders?SessionId=" + session + "&id=SYSTEM%20FOLDER&outputtype=JSON").Result;
				JsonElement folders = JsonDocument.Parse(listing).RootElement.GetProperty("GetSubFoldersResult");

				Assert.Contains(folders.EnumerateArray(), f => f.GetProperty("FolderID").GetString() == "SETTINGS_SYSTEM_FOLDER");

				string all = client.GetStringAsync(baseUrl + "/REST/FolderService/GetAllMyFolders?SessionId=" + session + "&outputtype=JSON").Result;
				Assert.Contains(JsonDocument.Parse(all).RootElement.GetProperty("GetAllMyFoldersResult").EnumerateArray(), f => f.GetProperty("FolderID").GetString() == "SYSTEM FOLDER");

				// Culture names hold letters outside ASCII: the answer arrives whole.
				string cultures = client.GetStringAsync(baseUrl + "/REST/PortalSettings/GetAllCulture?SessionId=" + session + "&outputtype=JSON").Result;
				Assert.True(JsonDocument.Parse(cultures).RootElement.GetProperty("GetAllCultureResult").GetArrayLength() > 100);
			}
		}

		/// <summary>
		/// A wrong password gets no session, and a session id that was never given lists nothing.
		/// </summary>
		[Fact]
		public void TheRestRefusesAWrongPasswordAndAnUnknownSession()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				HttpResponseMessage login = client.GetAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=wrong&outputtype=JSON").Result;
				Assert.Equal(HttpStatusCode.InternalServerError, login.StatusCode);
				Assert.Contains("Username/Password is invalid", login.Content.ReadAsStringAsync().Result);

				HttpResponseMessage listing = client.GetAsync(baseUrl + "/REST/FolderService/GetSubFolders?SessionId=" + Guid.NewGuid() + "&id=SYSTEM%20FOLDER&outputtype=JSON").Result;
				Assert.Equal(HttpStatusCode.InternalServerError, listing.StatusCode);
				Assert.Contains("InvalidUserSession", listing.Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>
		/// Without a licence a deployed module is not installed: recording it is refused, while the
		/// boot recorded the installation's own local module.
		/// </summary>
		[Fact]
		public void WithoutALicenceADeployedModuleIsNotInstalled()
		{
			Assert.Null(server.Failure);
			string deployPath = ModulePath.GetDeployPath("Licence.Check.Module");
			Directory.CreateDirectory(deployPath);
			try
			{
				Assert.Throws<BusinessRuleException>(() => ModuleImporter.SyncModule("Licence.Check.Module"));
				Assert.NotNull(TorveNor.ServiceLayer.Services.Modules.ModuleInstallationService.GetModuleFolder(ModuleImporter.LOCAL_MODULE_NAME));
			}
			finally
			{
				Directory.Delete(deployPath, true);
			}
		}

		/// <summary>
		/// A flow built in code as the platform builds its own (start step, the core text step
		/// "Replace Text" fed from the flow data and two constants, end step handing on its output),
		/// stored as a flow element and run by the flow engine as a service interceptor runs one: it
		/// completes and gives back the computed text.
		/// </summary>
		[Fact]
		public void AFlowBuiltInCodeRunsThroughTheFlowEngine()
		{
			Assert.Null(server.Failure);
			Flow flow = new Flow("Boot Test Replace Text");
			flow.Id = SequentialGuid.NewGuid().ToString();
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep replace = flow.AddStep(new FlowStep(new InvokeMethodStep(typeof(StringSteps).FullName, nameof(StringSteps.ReplaceText), null)) { Name = "Replace" });
			replace.AddInputMapping(new SelectValueInputMapping { InputDataName = "source", DataPath = "Text" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "toReplace", Value = "flow" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "replaceWith", Value = "engine" });
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			(end.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription { Name = "Result", Type = new QuameVex(typeof(string)), FlowDataName = "Replace_Output" } };
			flow.AddStepConnection(start, "done", 0, replace, 0);
			flow.AddStepConnection(replace, "Done", 0, end, 0);

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(flow));
				orm.Store(registration);
				try
				{
					FlowExecutionStateInstruction instruction = FlowEngine.Start(FlowEngine.LoadFlowByID(flow.Id, false, true, false), new FlowStateData(new[] { new KeyValuePair<string, object>("Text", "a flow run") }), false, SequentialGuid.NewGuid().ToString()).GetInstructionForCurrentUser();
					Assert.Null((instruction as ExceptionResultInstruction)?.ExceptionValue);
					FlowCompletedInstruction completed = Assert.IsType<FlowCompletedInstruction>(instruction);
					Assert.Equal("a engine run", DataPair.GetValue<string>(completed.ResultData, "Result"));
				}
				finally
				{
					orm.Delete(registration);
				}
			}
		}

		/// <summary>
		/// A rule built in code as the platform's rule import builds one (rule input "Number", under
		/// the root group the number rule step "Greater Than" anchored on it and compared with the
		/// constant 10), stored as a rule element and evaluated through the rule execution service as
		/// the REST RuleExecutionService runs one: 15 makes it true, 5 makes it false.
		/// </summary>
		[Fact]
		public void ARuleBuiltInCodeEvaluatesThroughTheRuleEngine()
		{
			Assert.Null(server.Failure);
			Rule rule = new Rule();
			rule.Id = SequentialGuid.NewGuid().ToString();
			rule.Name = "Boot Test Number Greater Than 10";
			rule.InputData = new[] { new DataDescription(typeof(decimal), "Number", false) };
			RuleStep greaterThan = new RuleStep(new InvokeMethodRuleStep(typeof(NumberSteps).FullName, nameof(NumberSteps.GreaterThan), "Greater Than"));
			greaterThan.ParentGroupId = rule.GetRootStep().Id;
			greaterThan.AnchorData = rule.InputData[0].CloneData();
			rule.AddStep(greaterThan);
			greaterThan.SetMappingByPath("Number");
			greaterThan.AddInputMapping(new ConstantInputMapping { InputDataName = "value2", Value = 10m });

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateRuleWithId(new SystemUserContext(), rule.Id, "COMPONENTS FOLDER", rule.Name);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(rule));
				orm.Store(registration);
				try
				{
					Assert.Equal(true, RuleExecutionService.Instance.RunRuleWithData(new SystemUserContext(), rule.Id, new[] { new DataPair("Number", 15m) }).OutputValue);
					Assert.Equal(false, RuleExecutionService.Instance.RunRuleWithData(new SystemUserContext(), rule.Id, new[] { new DataPair("Number", 5m) }).OutputValue);
				}
				finally
				{
					orm.Delete(registration);
				}
			}
		}

		/// <summary>
		/// A report built in code over the account data source of TorveNor.Services.Core (named by its
		/// type string as the platform registers it) with the email address column, stored as a report
		/// element and run as the portal's report view runs one (default output): a row holds the
		/// administrator's address.
		/// </summary>
		[Fact]
		public void AReportBuiltInCodeListsTheAccounts()
		{
			Assert.Null(server.Failure);
			ReportDefinition report = new ReportDefinition { ReportName = "Boot Test Accounts" };
			IReportFilter dataSource = (IReportFilter)Activator.CreateInstance(Type.GetType("TorveNor.Services.Core.ReportService.AccountFilters.AccountDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true));
			dataSource.Report = report;
			report.AddFilter(dataSource, false);
			Assert.NotNull(report.AddColumn("email_address"));
			string reportId = SequentialGuid.NewGuid().ToString();

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateReportWithId(new SystemUserContext(), reportId, "COMPONENTS FOLDER", report.ReportName);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(report));
				orm.Store(registration);
				try
				{
					ReportViewContext context = ReportViewService.Instance.BuildReportViewInfo(new SystemUserContext(), elementId, "COMPONENTS FOLDER", null, null, null, 0, ReportTextOutputType.Default);
					Assert.Contains(context.ReportViewResult.Rows, row => row.Data.Any(pair => "admin@vendor.example".Equals(pair.OutputValue)));
				}
				finally
				{
					orm.Delete(registration);
				}
			}
		}
	}
}
