using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Relations;
using TorveNor.ServiceLayer.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class RelationsTests
	{
		private readonly ServerFixture server;

		public RelationsTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The "Set Manager" step given the manager by account id (AccountIdentifierType.UserId) stores
		/// that account as the manager, as "Get Manager" then reads it.
		/// </summary>
		[Fact]
		public void AManagerGivenByAccountIdIsSet()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				Account employee = AddAccount(system, "Employee");
				Account manager = AddAccount(system, "Manager");

				RelationsSteps.SetManager(employee.AccountID, manager.AccountID, AccountIdentifierType.UserId);
				Assert.Equal(manager.AccountID, RelationsSteps.GetManager(employee.AccountID).AccountID);
			}
		}

		private static Account AddAccount(SystemUserContext system, string name)
		{
			Account account = new Account();
			account.AccountID = Guid.NewGuid().ToString();
			account.EmailAddress = account.AccountID + "@testmail.example";
			account.EntityName = name;
			account.EntityFolderID = "ACCOUNTS FOLDER";
			account.AuthenticationType = UserAuthenticationType.Password;
			AccountService.Instance.AddNewAccount(system, account, null, "relations-user");
			return account;
		}
	}
}
