using System;
using System.Data;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ObjectLockService;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Services.Core.ReportService.AssignmentFilters;
using TorveNor.Services.Core.ReportService.EntityDataFilters;
using TorveNor.Services.Core.ReportService.FolderFilters;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class ReportEntityFilterTests
	{
		private readonly ServerFixture server;

		public ReportEntityFilterTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The accounts report with an "older than" filter on the entities' creation date: the
		/// administrator is listed while the cutoff is after the account was made, and not once it
		/// lies a hundred years back.
		/// </summary>
		[Fact]
		public void TheOlderThanFilterKeepsOnlyEntitiesCreatedBeforeItsCutoff()
		{
			Assert.Null(server.Failure);
			Assert.True(ListsTheAdmin(new OlderThanXDaysFilter { Days = -1 }));
			Assert.False(ListsTheAdmin(new OlderThanXDaysFilter { Days = 36500 }));
		}

		/// <summary>
		/// The folder permission filter set back to its defaults (as the viewer's clear-filters does)
		/// still limits an account that is not an administrator to the folders it may view.
		/// </summary>
		[Fact]
		public void APermissionFilterResetToItsDefaultStillChecksTheFolders()
		{
			Assert.Null(server.Failure);
			CompositeSelectStatement statement = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition("entity_folder"));
			statement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_folder_id", "entity_folder_id", true));
			RespectPermissions filter = new RespectPermissions();
			filter.ResetToDefault();

			using (UserContextHolder.Register(LoginNewReader()))
			{
				filter.Apply(statement);
			}
			Assert.Contains(statement.JoinList, join => join.ToJoinTableSource.TableName == "vwGetFolderPerms");
		}

		/// <summary>
		/// Folders that lie in no folder, such as the root, pass the permission filter for an
		/// account that holds none of the chosen permissions anywhere.
		/// </summary>
		[Fact]
		public void FoldersWithoutAParentPassThePermissionFilter()
		{
			Assert.Null(server.Failure);
			CompositeSelectStatement statement = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition("entity_folder"));
			statement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_folder_id", "entity_folder_id", true));
			RespectPermissions filter = new RespectPermissions { PermissionsChosen = new[] { "Must Have Administrate" } };
			using (UserContextHolder.Register(LoginNewReader()))
			{
				filter.Apply(statement);
			}

			DynamicORM orm = new DynamicORM();
			ConnectionInfo connection = orm.StartTransaction(IsolationLevel.Chaos, "PermissionFilter");
			try
			{
				DataTable rows = statement.FillResult(connection.ReadConnection).Tables[0];
				Assert.Contains(rows.AsEnumerable(), row => row.IsNull("entity_folder_id"));
			}
			finally
			{
				orm.Commit("PermissionFilter");
			}
		}

		/// <summary>
		/// The lease filter set to unleased-and-mine keeps the row of an assignment the caller holds,
		/// while the caller's context lies on a system context as in the server.
		/// </summary>
		[Fact]
		public void TheUnleasedAndMineFilterKeepsTheCallersOwnLease()
		{
			Assert.Null(server.Failure);
			SessionUserContext reader = LoginNewReader();
			string assignmentId = Guid.NewGuid().ToString();
			DataTable table = new DataTable();
			table.Columns.Add("assignment_id", typeof(string));
			DataRow row = table.Rows.Add(assignmentId);
			NotLeasedAssignments filter = new NotLeasedAssignments { LeaseFilterType = LeaseFilterType.UnleasedAndMine };

			using (UserContextHolder.Register(new SystemUserContext()))
			using (UserContextHolder.Register(reader))
			{
				ObjectLockService.Instance.LockObject(reader, assignmentId, TimeSpan.FromMinutes(5));
				Assert.True(filter.IncludeRow(row));
			}
		}

		private static SessionUserContext LoginNewReader()
		{
			SystemUserContext system = new SystemUserContext();
			Account account = new Account();
			account.AccountID = Guid.NewGuid().ToString();
			account.EmailAddress = account.AccountID + "@testmail.example";
			account.EntityName = "Report Reader";
			account.EntityFolderID = "ACCOUNTS FOLDER";
			account.AuthenticationType = UserAuthenticationType.Password;
			using (UserContextHolder.Register(system))
			{
				AccountService.Instance.AddNewAccount(system, account, null, "report-reader");
			}
			return AccountService.Instance.LoginUser(new PasswordCredentialsUserContext { UserID = account.EmailAddress, Password = "report-reader" });
		}

		private static bool ListsTheAdmin(IReportFilter filter)
		{
			ReportDefinition report = new ReportDefinition { ReportName = "Filtered Accounts" };
			IReportFilter dataSource = (IReportFilter)Activator.CreateInstance(Type.GetType("TorveNor.Services.Core.ReportService.AccountFilters.AccountDataSource, TorveNor.Services.Core", true));
			report.AddFilter(dataSource, false);
			report.AddFilter(filter, false);
			Assert.NotNull(report.AddColumn("email_address"));
			Assert.NotNull(report.AddColumn("created_on_date"));

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateReportWithId(new SystemUserContext(), SequentialGuid.NewGuid().ToString(), "COMPONENTS FOLDER", report.ReportName);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(report));
				orm.Store(registration);
				try
				{
					ReportViewContext context = ReportViewService.Instance.BuildReportViewInfo(new SystemUserContext(), elementId, "COMPONENTS FOLDER", null, null, null, 0, ReportTextOutputType.Default);
					return context.ReportViewResult.Rows.Any(row => row.Data.Any(pair => "admin@vendor.example".Equals(pair.OutputValue)));
				}
				finally
				{
					orm.Delete(registration);
				}
			}
		}
	}
}
