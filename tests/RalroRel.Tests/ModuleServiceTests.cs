using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Text;
using ActiveDirectory;
using Decisions.AzureServiceBus;
using Decisions.AzureServices;
using Decisions.Exchange;
using Decisions.Okta;
using Decisions.SAML;
using Microsoft.Exchange.WebServices.Data;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Modules whose steps call an outside service, behind the licence: the module's initializers as
	/// the boot runs them, then its steps as the flow engine calls them, against the service's
	/// stand-in on loopback that .ci/run starts.
	/// </summary>
	[Collection("Server")]
	public class ModuleServiceTests
	{
		private readonly ServerFixture server;

		public ModuleServiceTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Exchange (the EWS stand-in of stubs/EwsServer on 127.0.0.1:8025, Basic authentication):
		/// an appointment made with the calendar step is listed by the calendar search, a contact
		/// made with the contact step is found by the contact search and resolves to its address,
		/// out-of-office settings set are read back, and a wrong password is refused.
		/// </summary>
		[Fact]
		public void ExchangeCalendarContactsNamesAndOutOfOfficeRun()
		{
			Assert.Null(server.Failure);
			new Initializer().Initialize();
			new ExchangeWebServicesInit().Initialize();
			ExchangeServerDefinition mailbox = new ExchangeServerDefinition { UserName = "mailbox@example.test", Password = "mailbox", ExchangeServerVersion = "Exchange2013_SP1", ExchangeServerURL = "http://127.0.0.1:8025/EWS/Exchange.asmx" };
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

			DateTime start = DateTime.Today.AddDays(3).AddHours(10);
			ExchangeCalendarItem created = CalendarSteps.CreateExchangeCalendarItem(mailbox, "Budget review " + tag, "Third quarter", start, start.AddHours(1), "Room 4", new[] { "ann@example.test" }, null);
			ExchangeCalendarItem listed = Assert.Single(CalendarSteps.SearchExchangeCalendar(mailbox, start.AddMinutes(-30), start.AddMinutes(30), 10), i => i.Subject == "Budget review " + tag);
			Assert.Equal(created.Id, listed.Id);
			Assert.Equal("Room 4", listed.Location);
			Assert.Equal(start, listed.StartTime);
			Assert.Equal(new[] { "ann@example.test" }, listed.RequiredAttendees);

			ContactSteps.CreateExchangeContact(mailbox, "Ann Lee " + tag, "ann." + tag + "@example.test", "Ann", "Lee");
			ExchangeContact contact = Assert.Single(ContactSteps.SearchExchangeContacts(mailbox, tag, 10, 0));
			Assert.Equal("ann." + tag + "@example.test", contact.EmailAddress);
			Assert.Equal(new[] { "ann." + tag + "@example.test" }, ContactSteps.ResolveExchangeAddress(mailbox, "Ann Lee " + tag));

			ExchangeServerSteps.SetOutOfOfficeState(mailbox, "mailbox@example.test", OofState.Scheduled, start, start.AddDays(2), "Back on Monday", "Away", OofExternalAudience.Known);
			OofSettings oof = ExchangeServerSteps.GetOutOfOfficeState(mailbox, "mailbox@example.test");
			Assert.Equal(OofState.Scheduled, oof.State);
			Assert.Equal("Back on Monday", oof.InternalReply.Message);
			Assert.Equal(start, oof.Duration.StartTime);

			ExchangeServerDefinition wrongPassword = new ExchangeServerDefinition { UserName = mailbox.UserName, Password = "wrong", ExchangeServerVersion = mailbox.ExchangeServerVersion, ExchangeServerURL = mailbox.ExchangeServerURL };
			Exception refused = Assert.Throws<Exception>(() => CalendarSteps.SearchExchangeCalendar(wrongPassword, start, start.AddHours(1), 10));
			Assert.IsType<ServiceRequestException>(refused.InnerException);
		}

		/// <summary>
		/// Okta (the management API stand-in of stubs/OktaApiServer on 127.0.0.1:8026, SSWS token),
		/// with the module's settings saved as the settings editor saves them (the SAML settings
		/// stand-in beside them): a group made with the group step, a user made into it with the
		/// user step, found by login, listed among the group's members and given the group; a second
		/// user with the same login is refused.
		/// </summary>
		[Fact]
		public void OktaUsersGroupsAndMembershipsRun()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				OktaSettings settings = ModuleSettingsAccessor<OktaSettings>.GetSettings();
				settings.OktaSubdomain = "http://127.0.0.1:8026";
				settings.ApiToken = "okta-test-token";
				// Saved with single sign-on off, Okta leaves the SAML primary provider as it is.
				SAMLSettings saml = ModuleSettingsAccessor<SAMLSettings>.GetSettings();
				string primary = saml.PrimaryIdentityProviderName;
				saml.PrimaryIdentityProviderName = "Corporate";
				ModuleSettingsAccessor<OktaSettings>.SaveSettings();
				Assert.Equal("Corporate", ModuleSettingsAccessor<SAMLSettings>.GetSettings().PrimaryIdentityProviderName);
				saml.PrimaryIdentityProviderName = primary;
			}
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			string login = "ann." + tag + "@example.test";

			OktaGroup group = OktaGroupManagementMethods.CreateGroup("Finance " + tag, "Finance team");
			OktaUser created = OktaUserManagementMethods.CreateUser(new OktaUser { Profile = new OktaUserProfile { FirstName = "Ann", LastName = "Lee", Email = login, Login = login } }, new[] { group.Name }, true);
			Assert.Equal("ACTIVE", created.Status);

			OktaUser found = OktaUserManagementMethods.GetUserByUsername(login);
			Assert.Equal(created.Id, found.Id);
			Assert.Equal("Lee", found.Profile.LastName);
			Assert.Equal(new[] { login }, OktaGroupManagementMethods.GetUsersInGroup(group.Name).Select(u => u.Profile.Login));
			Assert.Equal(new[] { group.Id }, OktaUserManagementMethods.GetGroupsForUser(found).Select(g => g.Id));
			Assert.Null(OktaUserManagementMethods.GetUserByUsername("nobody." + tag + "@example.test"));

			Exception refused = Assert.Throws<Exception>(() => OktaUserManagementMethods.CreateUser(new OktaUser { Profile = new OktaUserProfile { FirstName = "Ann", LastName = "Lee", Email = login, Login = login } }, null, true));
			Assert.Contains("E0000001", refused.Message);
		}

		/// <summary>
		/// Runs a step as the flow engine runs it, with the given inputs.
		/// </summary>
		private static ResultData Run(ISyncStep step, params (string Name, object Value)[] inputs)
		{
			return step.Run(new StepStartData(inputs.Select(i => new KeyValuePair<string, object>(i.Name, i.Value)).ToArray(), null, null));
		}

		/// <summary>
		/// Azure blob storage (npm's Azurite on 127.0.0.1:10000, its well-known development account):
		/// the storage steps make a container, upload a file into a directory of it, list the
		/// directory's files and the account's containers; making the same container again ends on the
		/// error path.
		/// </summary>
		[Fact]
		public void AzureBlobStorageStepsRun()
		{
			Assert.Null(server.Failure);
			const string connection = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;BlobEndpoint=http://127.0.0.1:10000/devstoreaccount1;";
			string container = "reports-" + Guid.NewGuid().ToString("N").Substring(0, 8);

			ResultData created = Run(new CreateAzureBlobContainerStep(), ("Connection String", connection), ("Container Name", container));
			Assert.Equal("Success", created.ResultPath);
			Assert.Equal(true, created["Container Was Created"]);
			Assert.Equal("Success", Run(new UploadWithDirectoryAzureStorageBlobStep(), ("Connection String", connection), ("Container Name", container),
				("Directory Name", "2026/q3"), ("Blob Name", "summary.txt"), ("Blob Data", Encoding.UTF8.GetBytes("revenue up"))).ResultPath);

			ResultData files = Run(new GetListFilesFromAzureStorageBlobStep(), ("Connection String", connection), ("Container Name", container), ("Directory", "2026/q3"));
			Assert.Equal("Success", files.ResultPath);
			Assert.Contains("summary.txt", Assert.Single((string[])files["Blob File List"]));
			Assert.Contains(container, (string[])Run(new GetContainersFromAzureStorageStep(), ("Connection String", connection))["Container List"]);

			ResultData again = Run(new CreateAzureBlobContainerStep(), ("Connection String", connection), ("Container Name", container));
			Assert.Equal("Error", again.ResultPath);
			Assert.Equal("The specified container already exists.", again["Error Message"]);

			// In a flow the step takes the inputs its mappings give it, and the flow ends on Success.
			Flow flow = new Flow("Azure container " + container) { Id = SequentialGuid.NewGuid().ToString() };
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep create = flow.AddStep(new FlowStep(new CreateAzureBlobContainerStep()) { Name = "Create" });
			create.AddInputMapping(new ConstantInputMapping { InputDataName = "Connection String", Value = connection });
			create.AddInputMapping(new ConstantInputMapping { InputDataName = "Container Name", Value = container + "-flow" });
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			flow.AddStepConnection(start, "done", 0, create, 0);
			flow.AddStepConnection(create, "Success", 0, end, 0);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
				ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), ConfigurationStorageService.GetInternal(new SystemUserContext(), elementId), ObjectGraphSerializer.Serialize(flow));
				FlowExecutionStateInstruction instruction = FlowEngine.Start(FlowEngine.LoadFlowByID(flow.Id, false, true, false), new FlowStateData(), false, SequentialGuid.NewGuid().ToString()).GetInstructionForCurrentUser();
				Assert.IsType<FlowCompletedInstruction>(instruction);
			}
			Assert.Contains(container + "-flow", (string[])Run(new GetContainersFromAzureStorageStep(), ("Connection String", connection))["Container List"]);
		}

		/// <summary>
		/// Active Directory (Debian's slapd on 127.0.0.1:3389 with the directory of
		/// tests/RalroRel.Tests/ldap): without a licence the module's initializer refuses it; behind
		/// that, with the directory registered as the platform's Active Directory server, the "Set
		/// New Password" step sets the account's password (its unicodePwd, as the directory reads
		/// it back), also for the user named by e-mail address, and ends on Failed for a user of a
		/// domain no server is registered for.
		/// </summary>
		[Fact]
		public void ActiveDirectorySetPasswordStepSetsTheDirectoryPassword()
		{
			Assert.Null(server.Failure);
			Assert.Throws<LicensePolicyExceededException>(() => new ActiveDirectoryInitializer().ValidateLicenseData(false, new ModuleLicenseDetail[0]));
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				ActiveDirectorySettings settings = ActiveDirectorySettings.GetSettings();
				ActiveDirectoryServerRegistation[] registered = settings.ActiveDirectoryServers;
				settings.ActiveDirectoryServers = new[] { new ActiveDirectoryServerRegistation { Server = "127.0.0.1:3389", DomainName = "example.test", DomainLoginPrefix = "EXAMPLE", BaseDN = "dc=example,dc=test", ElevatedUserName = "cn=admin,dc=example,dc=test", ElevatedUserPassword = "admin", LDAPSchema = LDAPSchema.OpenLDAP, DefaultEmailDomain = "example.test" } };
				ModuleSettingsAccessor<ActiveDirectorySettings>.SaveSettings();
				try
				{
					string password = "Pw-" + Guid.NewGuid().ToString("N").Substring(0, 8);
					Assert.Equal("Done", Run(new SetPasswordStep(), ("User Name", "EXAMPLE\\ann"), ("New Password", password)).ResultPath);
					using (LdapConnection directory = new LdapConnection("127.0.0.1:3389") { AuthType = AuthType.Basic })
					{
						directory.SessionOptions.ProtocolVersion = 3;
						directory.Bind(new NetworkCredential("cn=admin,dc=example,dc=test", "admin"));
						SearchResponse found = (SearchResponse)directory.SendRequest(new SearchRequest("dc=example,dc=test", "(sAMAccountName=ann)", SearchScope.Subtree, "unicodePwd"));
						Assert.Equal(Encoding.Unicode.GetBytes("\"" + password + "\""), (byte[])found.Entries[0].Attributes["unicodePwd"].GetValues(typeof(byte[]))[0]);

						string emailPassword = "Pw-" + Guid.NewGuid().ToString("N").Substring(0, 8);
						Assert.Equal("Done", Run(new SetPasswordStep(), ("User Name", "ann@example.test"), ("New Password", emailPassword)).ResultPath);
						found = (SearchResponse)directory.SendRequest(new SearchRequest("dc=example,dc=test", "(sAMAccountName=ann)", SearchScope.Subtree, "unicodePwd"));
						Assert.Equal(Encoding.Unicode.GetBytes("\"" + emailPassword + "\""), (byte[])found.Entries[0].Attributes["unicodePwd"].GetValues(typeof(byte[]))[0]);
					}

					ResultData refused = Run(new SetPasswordStep(), ("User Name", "OTHER\\ann"), ("New Password", password));
					Assert.Equal("Failed", refused.ResultPath);
					Assert.Equal("Server could not be found for this user.", refused["Error Message"]);
				}
				finally
				{
					settings.ActiveDirectoryServers = registered;
					ModuleSettingsAccessor<ActiveDirectorySettings>.SaveSettings();
				}
			}
		}

		/// <summary>
		/// Active Directory's user and group steps (through the System.DirectoryServices stand-in)
		/// against slapd: a user looked up by account name, the users of an OU, a group found by
		/// name; a user that does not exist is not found, a group that does not exist is refused.
		/// </summary>
		[Fact]
		public void ActiveDirectoryStepsFindUsersAndGroups()
		{
			Assert.Null(server.Failure);
			ADStepSettings directory = new ADStepSettings("127.0.0.1:3389/dc=example,dc=test", "cn=admin,dc=example,dc=test", "admin");

			ADUser ann = ActiveDirectoryUserSteps.FindUserBySAMAccountName(directory, "ann");
			Assert.Equal("ann@example.test", ann.Email);
			Assert.Equal("LDAP://127.0.0.1:3389/cn=Ann Lee,ou=Staff,dc=example,dc=test", ann.Path);
			Assert.Null(ActiveDirectoryUserSteps.FindUserBySAMAccountName(directory, "nobody"));
			Assert.Equal(new[] { "ann" }, ActiveDirectorySteps.ListUsersInOU(directory, "LDAP://127.0.0.1:3389/ou=Staff,dc=example,dc=test", -1).Select(u => u.SAMAccountName));

			ADGroup finance = ActiveDirectorySteps.FindGroupByName(directory, "Finance");
			Assert.Equal("LDAP://127.0.0.1:3389/cn=Finance,ou=Staff,dc=example,dc=test", finance.Path);
			Assert.Contains("Group not found.", Assert.Throws<BusinessRuleException>(() => ActiveDirectorySteps.FindGroupByName(directory, "Fin")).Message);
		}

		/// <summary>
		/// Azure DocumentDB (the gateway stand-in of stubs/CosmosServer on 127.0.0.1:8081, master key
		/// authorization): the update step upserts a document given as JSON text, the get step lists
		/// it and the query step finds it by its fields; a wrong key ends on the error path.
		/// </summary>
		[Fact]
		public void AzureDocumentDBStepsRun()
		{
			Assert.Null(server.Failure);
			AzureDocumentDBSettings orders = new AzureDocumentDBSettings { Endpoint = "http://127.0.0.1:8081/", AuthKey = "cmFscm9yZWwtY29zbW9zLWtleQ==", Database = "sales", Collection = "orders" };
			string id = Guid.NewGuid().ToString("N");

			ResultData upserted = Run(new UpdateDocumentInAzureDocumentDB(), ("Azure Document DB Settings", orders), ("Document to Upsert", "{\"id\":\"" + id + "\",\"customer\":\"Ann Lee\"}"));
			Assert.Equal("Success", upserted.ResultPath);
			ResultData listed = Run(new GetDocumentFromAzureDocumentDB(), ("Azure Document DB Settings", orders));
			Assert.Equal("Success", listed.ResultPath);
			Assert.Contains(((IEnumerable<string>)listed["Documents"]), d => d.Contains(id) && d.Contains("Ann Lee"));
			ResultData queried = Run(new QueryDocumentsFromAzureDocumentDB(), ("Azure Document DB Settings", orders), ("Query", "SELECT * FROM c WHERE c.id = '" + id + "' AND c.customer = 'Ann Lee'"));
			Assert.Contains(id, Assert.Single((IEnumerable<string>)queried["Documents"]));

			AzureDocumentDBSettings wrongKey = new AzureDocumentDBSettings { Endpoint = orders.Endpoint, AuthKey = Convert.ToBase64String(Encoding.UTF8.GetBytes("wrong")), Database = "sales", Collection = "orders" };
			Assert.Equal("Error", Run(new GetDocumentFromAzureDocumentDB(), ("Azure Document DB Settings", wrongKey)).ResultPath);
		}
	}
}
