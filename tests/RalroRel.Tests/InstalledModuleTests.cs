using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Decisions.DesignerRepository;
using Decisions.Docker.Steps;
using Decisions.DesignerRepository.Client.Service;
using Decisions.HubSpot;
using Decisions.HubSpot.DataTypes;
using Decisions.Monitoring.DataDog;
using Decisions.OAuth;
using Decisions.OpenId;
using Decisions.OpenId.Service;
using Decisions.Python;
using Decisions.R;
using Decisions.USPS;
using RenroNix.Modules;
using Newtonsoft.Json.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Service;
using HubSpot.Api;
using OidcProvider;
using Symantec.SMP;
using Symantec.SMP.Data_Sources;
using SymantecSMP.Api;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Modules behind the licence, in the booted platform: each module's initializer and
	/// registrations run as the platform runs them after an install, then its step or service is
	/// called as the platform calls it, against its outside program on this machine.
	/// </summary>
	[Collection("Server")]
	public class InstalledModuleTests
	{
		private readonly ServerFixture server;

		public InstalledModuleTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The toolbox step a module's factory offers for a script stored in a project folder under
		/// the module's root folder, made by the platform's root toolbox and run with the inputs.
		/// </summary>
		private static ResultData RunScriptStep(string rootFolderId, string behaviorType, string category, AbstractFolderEntity script, params (string Name, object Value)[] inputs)
		{
			string project = "Project " + Guid.NewGuid().ToString("N");
			string projectId = FolderService.Instance.CreateSubFolder(new SystemUserContext(), null, project, behaviorType, rootFolderId);
			script.EntityFolderID = projectId;
			DynamicORM orm = new DynamicORM();
			orm.Store(script);
			try
			{
				string[] nodes = { "Integration", category, project };
				FlowStepToolboxInformation info = Assert.Single(FlowEditService.GetRootToolboxFactory().GetStepsInformation(nodes, null, null));
				ISyncStep step = (ISyncStep)FlowEditService.GetRootToolboxFactory().CreateStep(nodes, info.StepId, null);
				return step.Run(new StepStartData(inputs.ToDictionary(i => i.Name, i => i.Value), "flow", "step"));
			}
			finally
			{
				orm.Delete(script);
			}
		}

		/// <summary>
		/// A module's method step run as the flow engine runs it; its output, if it gives one.
		/// </summary>
		private static object RunMethodStep(Type type, string method, params (string Name, object Value)[] inputs)
		{
			ResultData result = new InvokeMethodStep(type.FullName, method, null).Run(new StepStartData(inputs.ToDictionary(i => i.Name, i => i.Value), "flow", "step"));
			return result.DataNames.Contains("Output") ? result["Output"] : null;
		}

		/// <summary>
		/// Python module: a script step reads its two inputs as arguments and prints their product,
		/// run by python3 (the module setting's path); a script that fails takes the Error path, and
		/// one that writes much to standard error still ends.
		/// </summary>
		[Fact]
		public void APythonScriptStepRunsWithItsInputs()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new PythonProjectsFolder().Initialize();
				ModuleSettingsAccessor<PythonModuleSettings>.GetSettings().PythonPath = "python3";
				ModuleSettingsAccessor<PythonModuleSettings>.SaveSettings();

				ResultData result = RunScriptStep(PythonProjectsFolder.PYTHON_FOLDER_ID, typeof(PythonProjectFolder).FullName, "Python", new PythonScript
				{
					PythonScriptId = Guid.NewGuid().ToString(), EntityName = "Multiply", Inputs = new[] { "a", "b" },
					ScriptFile = Encoding.UTF8.GetBytes("import sys\nprint(int(sys.argv[1]) * int(sys.argv[2]))\n")
				}, ("a", "6"), ("b", "7"));
				Assert.Equal("Success", result.ResultPath);
				Assert.Equal("42", result["ScriptOutput"]);

				ResultData failed = RunScriptStep(PythonProjectsFolder.PYTHON_FOLDER_ID, typeof(PythonProjectFolder).FullName, "Python", new PythonScript
				{
					PythonScriptId = Guid.NewGuid().ToString(), EntityName = "Fail", Inputs = new[] { "a" },
					ScriptFile = Encoding.UTF8.GetBytes("raise ValueError('no ' + __import__('sys').argv[1])\n")
				}, ("a", "luck"));
				Assert.Equal("Error", failed.ResultPath);
				Assert.Contains("ValueError: no luck", (string)failed["ScriptError"]);

				Task<ResultData> noisy = Task.Run(() => RunScriptStep(PythonProjectsFolder.PYTHON_FOLDER_ID, typeof(PythonProjectFolder).FullName, "Python", new PythonScript
				{
					PythonScriptId = Guid.NewGuid().ToString(), EntityName = "Noisy", Inputs = new[] { "a" },
					ScriptFile = Encoding.UTF8.GetBytes("import sys\nsys.stderr.write('w' * 200000)\nprint(sys.argv[1])\n")
				}, ("a", "done")));
				Assert.True(noisy.Wait(TimeSpan.FromSeconds(60)));
				Assert.Equal(200000, ((string)noisy.Result["ScriptError"]).Length);
			}
		}

		/// <summary>
		/// R module: a script step reads its two inputs as arguments and writes their sum, run by
		/// Rscript (the module setting's path).
		/// </summary>
		[Fact]
		public void AnRScriptStepRunsWithItsInputs()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new RProjectsFolder().Initialize();
				ModuleSettingsAccessor<RModuleSettings>.GetSettings().RPath = "Rscript";
				ModuleSettingsAccessor<RModuleSettings>.SaveSettings();

				ResultData result = RunScriptStep(RProjectsFolder.R_FOLDER_ID, typeof(RProjectFolder).FullName, "R", new RScript
				{
					RScriptId = Guid.NewGuid().ToString(), EntityName = "Sum", Inputs = new[] { "x", "y" },
					ScriptFile = Encoding.UTF8.GetBytes("args <- commandArgs(trailingOnly = TRUE)\ncat(sum(as.numeric(args)))\n")
				}, ("x", "2.5"), ("y", "40"));
				Assert.Equal("Success", result.ResultPath);
				Assert.Equal("42.5", result["ScriptOutput"]);
			}
		}

		/// <summary>
		/// DataDog module: once initialized it writes the profiler's counters; the agent's UDP port
		/// on this machine (a socket of the test's own) receives a counted event as a DogStatsD
		/// counter.
		/// </summary>
		[Fact]
		public void CountedEventsReachTheDataDogAgent()
		{
			Assert.Null(server.Failure);
			using (UdpClient agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8125)))
			{
				agent.Client.ReceiveTimeout = 10000;
				new MetricsForDataDog().Initialize();
				ProfilerService.StartProfileSession("DataDog", DateTime.Now.AddMinutes(5), 0, false);
				try
				{
					ProfilerService.Increment(ProfilerType.Count, "FlowStarted", "Order Flow");
				}
				finally
				{
					ProfilerService.EndProfileSession();
					ProfilerService.DetailWriter = null;
				}

				IPEndPoint from = null;
				Assert.Equal("ZALVOVEX.FlowStarted:1|c|#FlowStarted:Order Flow", Encoding.UTF8.GetString(agent.Receive(ref from)));
			}
		}

		/// <summary>
		/// USPS module: its settings are saved and read back from the database.
		/// </summary>
		[Fact]
		public void TheUspsSettingsAreSavedAndReadBack()
		{
			Assert.Null(server.Failure);
			string userId = "USER" + Guid.NewGuid().ToString("N").Substring(0, 8);
			ModuleSettingsAccessor<USPSSettings>.GetSettings().UserId = userId;
			ModuleSettingsAccessor<USPSSettings>.SaveSettings();

			USPSSettings stored = (USPSSettings)new DynamicORM().Fetch(typeof(USPSSettings), typeof(USPSSettings).FullName + "__INSTANCE");
			Assert.Equal(userId, stored.UserId);
		}

		/// <summary>
		/// A URL on a free port of this machine.
		/// </summary>
		private static (string Url, int Port) FreeLocalUrl()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return ("http://localhost:" + port, port);
		}

		/// <summary>
		/// Symantec SMP module: with its settings pointing at the SMP task service stand-in on this
		/// machine, the task step runs a task on the given computers with its input parameters (the
		/// step's own list of resources wins over one among the parameters); an unknown task is
		/// refused.
		/// </summary>
		[Fact]
		public void TheSmpTaskStepRunsATaskOnItsComputers()
		{
			Assert.Null(server.Failure);
			(string url, int port) = FreeLocalUrl();
			using (TaskManagementServer smp = new TaskManagementServer(url))
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new SMPInitializer().ValidateLicenseData(false, null);
				new SMPSettings().Initialize();
				SMPSettings settings = ModuleSettingsAccessor<SMPSettings>.GetSettings();
				(settings.IPOrFQDN, settings.UseHTTPS, settings.UseAlternatePort, settings.AlternatePort) = ("localhost", false, true, port);
				ModuleSettingsAccessor<SMPSettings>.SaveSettings();
				Guid task = smp.AddTask("Restart Computer");
				Guid[] computers = { Guid.NewGuid(), Guid.NewGuid() };

				Guid instance = (Guid)RunMethodStep(typeof(TaskComponents), nameof(TaskComponents.ExecuteTaskWithInputs), ("auc", new SystemUserContext()), ("taskId", task),
					("runName", "Nightly restart"), ("targetResources", computers),
					("inputParameters", new[] { new InputParameter { Name = "Delay", Value = "<5 min>" }, new InputParameter { Name = "@AssignedResources", Value = Guid.NewGuid().ToString() } }));
				TaskInstance run = smp.Instances[instance];
				Assert.Equal(("Restart Computer", "Nightly restart"), (run.TaskName, run.ExecutionName));
				Assert.Equal(computers, run.Resources);
				Assert.Equal(("Delay", "<5 min>"), (Assert.Single(run.Inputs).Key, run.Inputs["Delay"]));

				Exception refused = Assert.ThrowsAny<Exception>(() => RunMethodStep(typeof(TaskComponents), nameof(TaskComponents.ExecuteTaskWithoutInputs), ("auc", new SystemUserContext()),
					("taskId", Guid.NewGuid()), ("runName", "Nothing"), ("targetResources", computers)));
				Assert.Contains("does not exist", refused.ToString());
			}
		}

		/// <summary>
		/// Symantec SMP module: the computer data source reads the CMDB through the connection string
		/// of the module's settings.
		/// </summary>
		[Fact]
		public void TheSmpComputerDataSourceConnectsAsItsSettingsSay()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new SMPSettings().Initialize();
				SMPSettings settings = ModuleSettingsAccessor<SMPSettings>.GetSettings();
				settings.CMDBConnectionString = "Data Source=cmdb.example;Initial Catalog=Symantec_CMDB;Integrated Security=true;";
				ModuleSettingsAccessor<SMPSettings>.SaveSettings();
				ExternalDataDriver driver = Assert.IsType<ExternalDataDriver>(new ComputerDataSource().Driver);
				Assert.Equal(settings.CMDBConnectionString, driver.ConnectionString);
			}
		}

		/// <summary>
		/// HubSpot module: with an OAuth token whose instance URL points at the HubSpot API stand-in
		/// on this machine, the contact steps create a contact, read it by id, update it, find it by
		/// email and list it, and the company steps create a company and read it back.
		/// </summary>
		[Fact]
		public void TheHubSpotStepsKeepContactsAndCompanies()
		{
			Assert.Null(server.Failure);
			string url = FreeLocalUrl().Url;
			using (new HubSpotApiServer(url + "/", "hs-access"))
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new HubSpotInitializer().ValidateLicenseData(false, null);
				OAuthToken token = new OAuthToken { TokenId = Guid.NewGuid().ToString(), EntityName = "HubSpot", TokenData = "hs-access", InstanceUrl = url, EntityFolderID = OAuthConstants.OAUTH_TOKENS_FOLDER };
				DynamicORM orm = new DynamicORM();
				orm.Store(token);
				try
				{
					int vid = (int)RunMethodStep(typeof(HubSpotSteps), nameof(HubSpotSteps.CreateContact), ("TokenId", token.TokenId),
						("Contact", new Contact { Email = "ada@example.org", FirstName = "Ada", LastName = "Byron", Company = "Engines" }));
					Contact contact = (Contact)RunMethodStep(typeof(HubSpotSteps), nameof(HubSpotSteps.GetContactById), ("TokenId", token.TokenId), ("ContactId", vid));
					Assert.Equal(("Ada", "Byron", vid), (contact.FirstName, contact.LastName, contact.ID));

					contact.LastName = "King";
					RunMethodStep(typeof(HubSpotSteps), nameof(HubSpotSteps.UpdateContact), ("TokenId", token.TokenId), ("Contact", contact));
					Contact byEmail = (Contact)RunMethodStep(typeof(HubSpotSteps), nameof(HubSpotSteps.GetContactByEmail), ("TokenId", token.TokenId), ("EmailAddress", "ada@example.org"));
					Assert.Equal(("King", vid), (byEmail.LastName, byEmail.ID));
					Contact[] all = (Contact[])RunMethodStep(typeof(HubSpotSteps), nameof(HubSpotSteps.GetAllContacts), ("TokenId", token.TokenId));
					Assert.Equal("ada@example.org", Assert.Single(all).Email);

					int companyId = (int)RunMethodStep(typeof(HubSpotSteps), nameof(HubSpotSteps.CreateCompany), ("TokenId", token.TokenId), ("Company", new Company { Name = "Engines", City = "London" }));
					Company company = (Company)RunMethodStep(typeof(HubSpotSteps), nameof(HubSpotSteps.GetCompanyById), ("TokenId", token.TokenId), ("CompanyId", companyId));
					Assert.Equal(("Engines", "London"), (company.Name, company.City));
				}
				finally
				{
					orm.Delete(token);
				}
			}
		}

		/// <summary>
		/// Designer repository module: its service is registered as the platform registers a module's
		/// services (under the installation's local module, the install itself being refused without a
		/// licence) and its initializer makes the repository's folders and groups; the platform's
		/// repository client, pointed by the serviceLocation setting at this server, checks a project
		/// in, lists its history and checks the project's file out.
		/// </summary>
		[Fact]
		public void TheDesignerRepositoryKeepsACheckedInProject()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				AssemblyParser parser = new AssemblyParser();
				parser.Load(System.IO.File.ReadAllBytes(typeof(DesignerRepositoryService).Assembly.Location));
				Folder local = ModuleInstallationService.GetModuleFolder(ModuleImporter.LOCAL_MODULE_NAME);
				foreach (ServiceRegistration registration in parser.Parse())
				{
					(registration.ModuleName, registration.EntityFolderID) = (ModuleImporter.LOCAL_MODULE_NAME, local.FolderID);
					new DynamicORM().Store(registration);
				}
				((IInitializable)Activator.CreateInstance(typeof(DesignerRepositoryService).Assembly.GetType("Decisions.DesignerRepository.Initializer"), true)).Initialize();
				ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings().ServiceLocation = Settings.GetSettings().PortalBaseUrl;
				ModuleSettingsAccessor<DesignerRepositorySettings>.SaveSettings();
			}

			string location = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings().ServiceLocation;
			IDesignerRepositoryService repository = RepositoryProxyHelper.GetProxy(location);
			Assert.True(RepositoryProxyHelper.IsServerAccessible(repository, location));
			AbstractUserContext designer = new PasswordCredentialsUserContext { UserID = "admin@vendor.example", Password = "admin" };
			SessionClientInfo session = new SessionClientInfo { IpAddress = "127.0.0.1", MachineName = Environment.MachineName };
			string project = "Project " + Guid.NewGuid().ToString("N");
			string fileId = Guid.NewGuid().ToString();
			byte[] contents = Encoding.UTF8.GetBytes("the order flow, first version");

			repository.CreateModule(designer, session, project);
			string revision = repository.StartCheckin(designer, session, project, "Trunk", "first version");
			repository.UpdateModuleFile(designer, revision, null, "Flow", fileId, "Order Flow", "Order Flow", new FileData("Order Flow.txt", contents), null);
			repository.Commit(designer, revision);

			ModuleCheckinInfo[] history = repository.GetCheckinInfos(designer, project, "Trunk", 10);
			Assert.Equal(2, history.Length);
			Assert.Equal(("first version", revision), (history[0].Note, history[0].RevisionId));
			Assert.StartsWith("Creating a new project", history[1].Note);
			string checkout = repository.StartCheckout(designer, session, project, "Trunk");
			Assert.Equal(contents, repository.GetModuleFile(designer, project, "Trunk", "Flow", fileId).Contents);
			repository.CommitCheckout(designer, checkout);

			Exception refused = Assert.ThrowsAny<Exception>(() => repository.StartCheckin(new PasswordCredentialsUserContext { UserID = "admin@vendor.example", Password = "wrong" }, session, project, "Trunk", "second version"));
			Assert.Contains("Password", refused.Message);
		}

		/// <summary>
		/// Docker module: its "Execute Flow" step puts the flow's work (its data, the result queue)
		/// on the platform's message queue that the step names; a queue that no longer exists is
		/// refused.
		/// </summary>
		[Fact]
		public void TheDockerStepQueuesTheFlowsWork()
		{
			Assert.Null(server.Failure);
			LocalMessageQueue work = new LocalMessageQueue(new LocalMessageQueueConfiguration { EntityName = "Docker Work " + Guid.NewGuid().ToString("N"), StorageType = StorageType.InMemory });
			MessageServerEndpoint.AddQueue(work);
			try
			{
				EnqueueFlowExecutionStep step = new EnqueueFlowExecutionStep { MessageQueue = work.Name, ResultQueue = "Docker Results" };
				Assert.Equal("Done", step.Run(new StepStartData(new System.Collections.Generic.Dictionary<string, object> { ["Order"] = 42 }, "flow", "step")).ResultPath);

				MessageQueueMessage message = work.GetMessage("test", MessageFetchType.PopMessage, false);
				JObject body = JObject.Parse(message.StringPayload);
				Assert.Equal((message.Id, work.Name, "Docker Results", 42), ((string)body["Id"], (string)body["flowName"], (string)body["resultQueue"], (int)body["payload"]["Order"]));

				step.MessageQueue = "Docker Gone";
				Assert.Throws<InvalidOperationException>(() => step.Run(new StepStartData(new System.Collections.Generic.Dictionary<string, object>(), "flow", "step")));
			}
			finally
			{
				MessageServerEndpoint.RemoveQueue(work.Name);
			}
		}

		/// <summary>
		/// OpenID module: with the OpenID provider stand-in on this machine as the primary provider,
		/// the sign-in round trip runs as the portal's login page runs it: the module's start URL
		/// shows the provider's sign-in page, the user's credentials give a code back to the
		/// portal's login address, and the module exchanges it for tokens and maps the user to a
		/// platform account (made for the first sign-in) with a session.
		/// </summary>
		[Fact]
		public async System.Threading.Tasks.Task TheOpenIdSignInMapsTheUserToAnAccount()
		{
			Assert.Null(server.Failure);
			string url = FreeLocalUrl().Url + "/";
			string email = "grace" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org";
			await using (new OidcProviderServer(url, new OpenIdClient("ralrorel", "oidc-secret", PortalHelper.MakePortalUrl("Login", true)), new OpenIdUser(email, "pass", "Grace")))
			using (HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				// The OpenID folder goes into the folder of the core module's shipped elements, which
				// comes with that module's content (not in this repository).
				if (!FolderService.Instance.Exists(new SystemUserContext(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35"))
					FolderService.Instance.CreateSubFolder(new SystemUserContext(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", "Core Module Elements", typeof(DefaultFolderBehavior).FullName, "COMPONENTS FOLDER");
				new OpenIdInitializer().Initialize();
				OpenIdSettings settings = OpenIdSettings.GetSettings();
				OpenIdProvider idp = settings.IdentityProviders.FirstOrDefault(p => p.Name == "Stand-in");
				if (idp == null)
					settings.IdentityProviders = settings.IdentityProviders.Append(idp = new OpenIdProvider { Name = "Stand-in" }).ToArray();
				(idp.ClientId, idp.ClientSecret, idp.DiscoveryUrl, idp.CanCreateAccounts, idp.EmailAddressesTrusted) = ("ralrorel", "oidc-secret", url, true, true);
				(settings.PrimaryIdentityProviderName, settings.Enabled) = ("Stand-in", true);
				ModuleSettingsAccessor<OpenIdSettings>.SaveSettings();

				string startUrl = OpenIdSsoService.Instance.RegisterNewAuthRequest(new SystemUserContext());
				string signInPage = await browser.GetStringAsync(startUrl);
				System.Collections.Generic.Dictionary<string, string> form = System.Text.RegularExpressions.Regex.Matches(signInPage, "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\"/>")
					.ToDictionary(m => WebUtility.HtmlDecode(m.Groups[1].Value), m => WebUtility.HtmlDecode(m.Groups[2].Value));
				form["email"] = email;
				form["password"] = "pass";
				HttpResponseMessage code = await browser.PostAsync(url + "connect/authorize", new FormUrlEncodedContent(form));
				Assert.Equal(HttpStatusCode.Redirect, code.StatusCode);
				Assert.StartsWith(PortalHelper.MakePortalUrl("Login", true) + "?code=", code.Headers.Location.ToString());

				string sessionId = OpenIdSsoService.Instance.GetSessionFromAuthResponse(new SystemUserContext(), code.Headers.Location.ToString());
				Account account = new SessionUserContext { SessionValue = sessionId }.GetAccount();
				Assert.Equal((email, UserAuthenticationType.OpenID), (account.EmailAddress, account.AuthenticationType));
			}
		}
	}
}
