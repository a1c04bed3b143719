/*
 * Exercises login handling. One test stores a flow as the portal's Login User Flow and logs a new
 * account in; the other round-trips a password through an authentication id. RecordLoginStep
 * bridges the first test: it writes the login info and the current account's email into a static
 * field, which the test reads after the login returns. The portal setting is global to the shared
 * server, so its earlier value is captured first and restored in a finally block.
 */
using System;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class LoginUserFlowTests
	{
		private readonly ServerFixture server;

		public LoginUserFlowTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The flow named by the portal's Login User Flow setting runs when an account logs in,
		/// as that account, with the login as its input.
		/// </summary>
		[Fact]
		public void TheLoginUserFlowRunsAtLogin()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
			string before = settings.LoginUserFlowId;
			using (UserContextHolder.Register(system))
			{
				Flow flow = new Flow("On Login");
				FlowStep start = new FlowStep(new StartStep());
				FlowStep record = new FlowStep(new RecordLoginStep()) { Name = "Record" };
				FlowStep end = new FlowStep(new EndStep { OutcomeName = "Done" });
				flow.AddStep(start);
				flow.AddStep(record);
				flow.AddStep(end);
				flow.AddStepConnection(start, "done", 0, record, 0);
				flow.AddStepConnection(record, "Done", 0, end, 0);
				// Gives the flow the login behavior whose LOGIN_USER_INFO key RecordLoginStep
				// reads from the flow data.
				flow.SetFlowBehaviorType(typeof(LoginFlowBehavior));
				string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), "COMPONENTS FOLDER", flow.Name);
				ConfigurationStorageService.Instance.SaveWithConfigurationData(system, ConfigurationStorageService.GetInternal(system, flowId), ObjectGraphSerializer.Serialize(flow));

				Account account = new Account();
				account.AccountID = Guid.NewGuid().ToString();
				account.EmailAddress = account.AccountID + "@testmail.example";
				account.EntityFolderID = "ACCOUNTS FOLDER";
				account.CanUsePortal = true;
				account.AuthenticationType = UserAuthenticationType.Password;
				// The account is added with the password "login-flow", which the login below must
				// repeat.
				AccountService.Instance.AddNewAccount(system, account, null, "login-flow");
				try
				{
					// Stored before logging in so the login finds this flow in the settings.
					settings.LoginUserFlowId = flowId;
					settings.Store();
					// Cleared so a value left by an earlier run cannot satisfy the assertions.
					RecordLoginStep.Seen = null;
					AccountService.Instance.LoginUser(new PasswordCredentialsUserContext { UserID = account.EmailAddress, Password = "login-flow" });
				}
				finally
				{
					// Restores the setting even if the login throws, so later logins on the shared
					// server do not run this flow.
					settings.LoginUserFlowId = before;
					settings.Store();
				}
			}
			// Checked after the context is released: the step has already run during LoginUser,
			// and Seen holds what it recorded.
			Assert.NotNull(RecordLoginStep.Seen);
			// Item1 is the login info the flow received and Item2 is the email of the account it
			// ran as. Equal values show that the flow ran as the account that logged in.
			Assert.Equal(RecordLoginStep.Seen.Value.Item1.AccountEmailAddress, RecordLoginStep.Seen.Value.Item2);
		}

		/// <summary>
		/// An auth id carries the whole password, also one that holds the separator "|".
		/// </summary>
		[Fact]
		public void AnAuthIdKeepsAPasswordHoldingTheSeparator()
		{
			Assert.Null(server.Failure);
			Account account = new Account();
			account.AccountID = Guid.NewGuid().ToString();
			account.EmailAddress = account.AccountID + "@testmail.example";
			account.EntityFolderID = "ACCOUNTS FOLDER";
			account.AuthenticationType = UserAuthenticationType.Password;
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				// The password holds "|", the separator an auth id uses, so a split on it would
				// cut the password short.
				AccountService.Instance.AddNewAccount(new SystemUserContext(), account, null, "pa|ss");
			}
			// The auth id is built from the same email and password the account was added with.
			string authId = AccountService.Instance.GetAuthenticationId(new PasswordCredentialsUserContext { UserID = account.EmailAddress, Password = "pa|ss" });

			// Decoding must yield a password context, not some other kind, with the user id and
			// the whole password intact.
			PasswordCredentialsUserContext user = Assert.IsType<PasswordCredentialsUserContext>(new RalroRel.Utilities.AccountUtilities(null, null).GetUserContextFromAuthId(authId));
			Assert.Equal(account.EmailAddress, user.UserID);
			Assert.Equal("pa|ss", user.Password);
		}
	}

	/// <summary>
	/// Keeps the login the flow was given and the account it ran as.
	/// </summary>
	[Writable]
	public class RecordLoginStep : ISyncStep
	{
		/// <summary>
		/// Nullable tuple: null means the step has not run since the test last cleared it.
		/// </summary>
		public static (LoginUserInfo, string)? Seen;

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get { return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") }; }
		}

		public ResultData Run(StepStartData data)
		{
			// The cast fails if the flow ran without login info under that key; the email comes
			// from whichever user context is current while the step runs.
			Seen = ((LoginUserInfo)data.CurrentFlowStateData[LoginFlowBehavior.LOGIN_USER_INFO], UserContextHolder.GetCurrent().GetAccount().EmailAddress);
			return new ResultData("Done");
		}
	}
}
