using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Scheduling;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class CommentScheduleAndPortalSetupTests
	{
		private readonly ServerFixture server;

		public CommentScheduleAndPortalSetupTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A comment edited through CommentService.AddAuditComment (the comment's "Edit Comment") keeps,
		/// in its audit entry, the title and text it had before, not the new ones.
		/// </summary>
		[Fact]
		public void AnEditedCommentKeepsItsOriginalTextInTheAudit()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				Comment comment = new Comment { CommentName = "First Title", CommentDescription = "First text" };
				CommentService.Instance.AddComment(system, "COMPONENTS FOLDER", comment);
				CommentService.Instance.AddAuditComment(system, comment.CommentId, new Comment { CommentName = "Second Title", CommentDescription = "Second text" });

				Comment audit = new ORM<Comment>().Fetch(comment.CommentId);
				Assert.Equal("** AUDIT ** First Title", audit.EntityName);
				Assert.Contains("First text", audit.CommentDescription);
				Assert.DoesNotContain("Second", audit.CommentDescription);
			}
		}

		/// <summary>
		/// A folder's calendar through SchedulingService.ComputeSchedule: a daily schedule that ends on
		/// a date gives its windows up to that date for a range that reaches past it.
		/// </summary>
		[Fact]
		public void ACalendarRangePastAScheduleEndShowsTheWindowsBeforeIt()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				Folder folder = new Folder(SequentialGuid.NewGuid().ToString(), "Calendar Folder", "COMPONENTS FOLDER");
				DynamicORM orm = new DynamicORM();
				orm.Store(folder);
				DaySchedule schedule = new DaySchedule
				{
					EntityName = "Mornings", EntityFolderID = folder.FolderID, TypeOfSchedule = ScheduleType.Included,
					StartDateTime = new DateTime(2026, 1, 1, 9, 0, 0), Length = TimeSpan.FromHours(1),
					EndType = ScheduleEndType.ByDate, EndDateTime = new DateTime(2026, 1, 10, 12, 0, 0),
					Monday = true, Tuesday = true, Wedneday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true
				};
				orm.Store(schedule);

				CalculationResult[] windows = SchedulingService.Instance.ComputeSchedule(system, folder.FolderID, new DateTime(2026, 1, 1), new DateTime(2026, 2, 1));
				Assert.Equal(10, windows.Length);
				Assert.Equal(new DateTime(2026, 1, 10, 9, 0, 0), windows[9].StartDate);
			}
		}

		/// <summary>
		/// The "Find Prior Day In Schedule" step on a schedules folder with no slot before the date
		/// gives up with an error instead of stepping back a day at a time until the date underflows.
		/// </summary>
		[Fact]
		public void APriorDayMissingFromTheScheduleIsReportedInsteadOfSearchedForever()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				Folder folder = new Folder(SequentialGuid.NewGuid().ToString(), "Empty Calendar Folder", "COMPONENTS FOLDER");
				new DynamicORM().Store(folder);

				Assert.Throws<LoggedException>(() => SchedulingSteps.FindPriorDayInSchedule(folder.FolderID, new DateTime(2026, 1, 10, 9, 0, 0)));
			}
		}

		/// <summary>
		/// An account that may only use the folder of an entity is offered none of the entity's
		/// editing actions (Manage Tags, Add Comment) by DefaultAbstractFolderEntityActionFactory.
		/// </summary>
		[Fact]
		public void AnAccountThatMayOnlyUseAFolderGetsNoEditingActionsOnItsEntities()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			Account account = new Account();
			account.AccountID = Guid.NewGuid().ToString();
			account.EmailAddress = account.AccountID + "@testmail.example";
			account.EntityName = "Folder User";
			account.EntityFolderID = "ACCOUNTS FOLDER";
			account.AuthenticationType = UserAuthenticationType.Password;
			Folder folder = new Folder(SequentialGuid.NewGuid().ToString(), "Use Only Folder", "COMPONENTS FOLDER") { InheritPermissions = false };
			DaySchedule schedule = new DaySchedule
			{
				EntityName = "Use Only", EntityFolderID = folder.FolderID, TypeOfSchedule = ScheduleType.Included,
				StartDateTime = new DateTime(2026, 1, 1, 9, 0, 0), Length = TimeSpan.FromHours(1), Monday = true
			};
			using (UserContextHolder.Register(system))
			{
				AccountService.Instance.AddNewAccount(system, account, null, "folder-user");
				DynamicORM orm = new DynamicORM();
				orm.Store(folder);
				FolderService.Instance.AddAccountPermission(system, folder.FolderID, account.AccountID, FolderPermission.CanUse);
				orm.Store(schedule);
			}
			SessionUserContext user = AccountService.Instance.LoginUser(new PasswordCredentialsUserContext { UserID = account.EmailAddress, Password = "folder-user" });
			using (UserContextHolder.Register(user))
			{
				BaseActionType[] actions = new DefaultAbstractFolderEntityActionFactory().GetActions(user, new EntityActionType[0], schedule, schedule.ScheduleId);
				Assert.DoesNotContain(actions, a => a.Name == "Manage Tags");
				Assert.DoesNotContain(actions, a => a.Name.StartsWith("Add Comment"));
			}
		}

		/// <summary>
		/// An Active Directory accounts folder with no server registered for it is not offered Delete
		/// while it holds an account.
		/// </summary>
		[Fact]
		public void AnActiveDirectoryAccountsFolderHoldingAnAccountIsNotOfferedDelete()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			Folder folder = new Folder(SequentialGuid.NewGuid().ToString(), "Directory Folder", "ACCOUNTS FOLDER") { FolderBehaviorType = "TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ActiveDirectoryAccountFolderBehavior" };
			Account account = new Account();
			account.AccountID = Guid.NewGuid().ToString();
			account.EmailAddress = account.AccountID + "@testmail.example";
			account.EntityName = "Directory User";
			account.EntityFolderID = folder.FolderID;
			account.AuthenticationType = UserAuthenticationType.Password;
			using (UserContextHolder.Register(system))
			{
				new DynamicORM().Store(folder);
				AccountService.Instance.AddNewAccount(system, account, null, "directory-user");
				Assert.DoesNotContain(folder.GetActions(system, new EntityActionType[0]), a => a.Name == "Delete");
			}
		}

		/// <summary>
		/// The portal's basic setup (part of the setup HomeController asks for first) is given to an
		/// account that is not an administrator.
		/// </summary>
		[Fact]
		public void APortalUserWhoIsNotAnAdministratorGetsThePortalSetup()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			Account account = new Account();
			account.AccountID = Guid.NewGuid().ToString();
			account.EmailAddress = account.AccountID + "@testmail.example";
			account.EntityName = "Portal User";
			account.EntityFolderID = "ACCOUNTS FOLDER";
			account.CanUsePortal = true;
			account.AuthenticationType = UserAuthenticationType.Password;
			using (UserContextHolder.Register(system))
			{
				AccountService.Instance.AddNewAccount(system, account, null, "portal-user");
			}
			SessionUserContext user = AccountService.Instance.LoginUser(new PasswordCredentialsUserContext { UserID = account.EmailAddress, Password = "portal-user" });
			using (UserContextHolder.Register(user))
			{
				Assert.NotNull(PortalSettingsService.Instance.GetBasicSetupInfo(user).PortalSettingsTimeStamp);
			}
		}

		/// <summary>
		/// An access right loaded into the folder permission form with Setup, custom permissions
		/// included, reads as unchanged until the user edits it.
		/// </summary>
		[Fact]
		public void AnAccessRightLoadedIntoThePermissionFormIsUnchanged()
		{
			Assert.Null(server.Failure);
			AccountPermissionInfo info = new AccountPermissionInfo();
			info.Setup(new AccountFolderAccessRight { CanView = true, CustomPermission3 = true });

			Assert.False(info.IsDirty);
			Assert.Equal(FolderPermission.CanView | FolderPermission.CustomPermission3, info.GetPermission());
		}

		/// <summary>
		/// A clustered server's base portal URL set by the user is kept when the server is stored and
		/// fetched again, not replaced by the one made from its address.
		/// </summary>
		[Fact]
		public void AClusteredServerKeepsItsOwnBasePortalUrlWhenLoaded()
		{
			Assert.Null(server.Failure);
			ClusteredServer clustered = new ClusteredServer { ClusterServerId = Guid.NewGuid().ToString(), Name = "Node", IpAddress = "127.0.0.2", BasePortalUrl = "http://portal.example/decisions" };
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new ORM<ClusteredServer>().Store(clustered);
				new DynamicORM().ClearCache(typeof(ClusteredServer));
				Assert.Equal("http://portal.example/decisions", new ORM<ClusteredServer>().Fetch(clustered.ClusterServerId).BasePortalUrl);
			}
		}
	}
}
