using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using NorbeTix.UI.Forms;
using RalroRel.Models;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Form;
using TorveNor.Design.Form.SimpleDataForms;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Services.CMS.Snippet;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Welnotec.Components.Page;
using Welnotec.Designers.Forms.Containers;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// The portal's pages, used as a browser uses them: plain HTML pages and forms, with the sign-in
	/// cookie.
	/// </summary>
	[Collection("Server")]
	public class PortalPageTests
	{
		private readonly ServerFixture server;

		public PortalPageTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The login page shows the error of a wrong password; with the right one the administrator
		/// reaches the home folder page, which lists the system folder.
		/// </summary>
		[Fact]
		public void TheLoginPageSignsInToTheHomePageListingTheSystemFolders()
		{
			Assert.Null(server.Failure);
			using (HttpClient client = new HttpClient())
			{
				Assert.Contains("Invalid Username or Password", LogIn(client, "wrong"));

				string home = LogIn(client, "admin");
				Assert.Contains("SYSTEM%20FOLDER", home);
				Assert.Contains(">System</a>", home);
			}
		}

		/// <summary>
		/// A flow whose form is made by the platform's form creation (a "Name" text box and an "Ok"
		/// button) is started from RunFlow: its page shows the input, and the form posted with a value
		/// takes the flow to its end, which hands the value on.
		/// </summary>
		[Fact]
		public void AFlowStartedFromRunFlowShowsItsFormAndEndsWithThePostedValue()
		{
			Assert.Null(server.Failure);
			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string formId = FormCreationUtility.CreateForm(new FormCreationParameters("COMPONENTS FOLDER", "Portal Test Form"), new[] { new DataDescription(typeof(string), "Name", false) }, null);
				Flow flow = new Flow("Portal Test Form Flow");
				flow.Id = SequentialGuid.NewGuid().ToString();
				FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
				FlowStep form = flow.AddStep(new FlowStep(new FormWrapperStep(formId)) { Name = "Form" });
				FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
				(end.WrappedStep as EndStep).InputDataDefinitions = new[] { new EndStepDataDescription { Name = "Result", Type = new QuameVex(typeof(string)), FlowDataName = "Name" } };
				flow.AddStepConnection(start, "done", 0, form, 0);
				flow.AddStepConnection(form, "Ok", 0, end, 0);
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(flow));
				orm.Store(registration);
				try
				{
					using (HttpClient client = new HttpClient())
					{
						LogIn(client, "admin");
						string page = client.GetStringAsync(Settings.GetSettings().PortalBaseUrl + "/Home/RunFlow?FlowId=" + flow.Id).Result;
						Assert.Contains("name=\"Name\"", page);
						Assert.Contains("value=\"Ok\"", page);

						Dictionary<string, string> fields = new Dictionary<string, string>
						{
							{ "flowTrackingId", Field(page, "flowTrackingId") },
							{ "stepTrackingId", Field(page, "stepTrackingId") },
							{ "Name", "Ada" },
							{ "OutcomePath", "Ok" }
						};
						HttpResponseMessage posted = client.PostAsync(Settings.GetSettings().PortalBaseUrl + Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value, new FormUrlEncodedContent(fields)).Result;
						string result = posted.Content.ReadAsStringAsync().Result;
						Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
						Assert.Contains("FlowCompletedInstruction", result);
						Assert.Contains("Ada", result);
					}
				}
				finally
				{
					orm.Delete(registration);
				}
			}
		}

		/// <summary>
		/// The portal's actions run as their views run them, in the studio portal: a component folder's
		/// "Add New SubFolder" refuses an empty name with its message and adds the named subfolder; a
		/// note stored there gets a comment through its "Add Comment About [Comment]", in its history,
		/// and its "Delete Comment" (the delete with its warning) deletes it.
		/// </summary>
		[Fact]
		public void AFolderAndAnEntitysActionsRunThroughTheirViews()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			string title = "Portal note " + SequentialGuid.NewGuid();
			using (HttpClient client = new HttpClient())
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				LogIn(client, "admin");
				string addSubFolder = OpenAction(client, baseUrl + "/Folder?id=COMPONENTS%20FOLDER&ForceStudio=true", "Add New SubFolder", "ProcessTextAction");
				HttpResponseMessage refused = RunAction(client, "ProcessTextAction", addSubFolder, "COMPONENTS FOLDER", "text", "");
				Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
				Assert.Contains("folder name cannot be empty", refused.Content.ReadAsStringAsync().Result);
				Assert.Equal(HttpStatusCode.OK, RunAction(client, "ProcessTextAction", addSubFolder, "COMPONENTS FOLDER", "text", title).StatusCode);
				Folder subFolder = FolderService.Instance.GetSubFolders(new SystemUserContext(), "COMPONENTS FOLDER").Single(f => f.EntityName == title);
				try
				{
					Comment note = new Comment { EntityName = title, EntityFolderID = subFolder.FolderID };
					new ORM<Comment>().Store(note);
					string notePage = baseUrl + "/EntityDetails?id=" + note.CommentId + "&typeName=" + typeof(Comment).FullName + "&currentFolderId=" + subFolder.FolderID + "&ForceStudio=true";
					string addComment = OpenAction(client, notePage, "Add Comment About [Comment]", "ProcessTitleAndDescriptionAction");
					Assert.Equal(HttpStatusCode.OK, RunAction(client, "ProcessTitleAndDescriptionAction", addComment, note.CommentId, "value", new TitleAndDescription { Title = "Seen", Description = "added in the portal" }).StatusCode);
					Assert.Contains(Folder.GetEntitiesInFolder<Comment>(new ORM<Comment>().Fetch(note.CommentId).HistoryFolderID), c => c.EntityName == "Seen");

					string deleteNote = OpenAction(client, notePage, "Delete Comment", "ProcessConfirmAction");
					Assert.Equal(HttpStatusCode.OK, RunAction(client, "ProcessConfirmAction", deleteNote, note.CommentId, null, null).StatusCode);
					Assert.DoesNotContain(Folder.GetEntitiesInFolder<Comment>(subFolder.FolderID), c => c.EntityName == title);
				}
				finally
				{
					FolderService.Instance.Delete(new SystemUserContext(), subFolder.FolderID);
				}
			}
		}

		/// <summary>
		/// A folder's page after its actions, in the studio portal: a folder made with "Create Folder"
		/// is listed on its parent's page viewed before; its and a flow's "View Integration Details" URLs
		/// open their integration pages; its "Set Look and Feel" gives the empty Color an
		/// input, saves the colour typed into it and shows it when reopened; and its "To Do" shows the
		/// empty required Name's message.
		/// </summary>
		[Fact]
		public void AFoldersPageAfterItsActions()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			string name = "Portal folder " + SequentialGuid.NewGuid();
			using (HttpClient client = new HttpClient())
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				LogIn(client, "admin");
				string parentPage = baseUrl + "/Folder?id=COMPONENTS%20FOLDER&ForceStudio=true";
				string createFolder = OpenAction(client, parentPage, "Create Folder", "ProcessCreateFolderAction");
				Assert.Equal(HttpStatusCode.OK, RunAction(client, "ProcessCreateFolderAction", createFolder, "COMPONENTS FOLDER", "folderName", name).StatusCode);
				Folder folder = FolderService.Instance.GetSubFolders(new SystemUserContext(), "COMPONENTS FOLDER").Single(f => f.EntityName == name);
				try
				{
					Assert.Contains(">" + name + "</a>", client.GetStringAsync(parentPage).Result);
					Assert.Contains("<h1>Integration: " + name + "</h1>", client.GetStringAsync(baseUrl + PortalHelper.GetAbsolutePath("?folderId=" + folder.FolderID + "&action=viewapi")).Result);
					string flowId = ConfigurationStorageService.Instance.CreateFlow(new SystemUserContext(), folder.FolderID, "Integration Flow");
					Assert.Contains("<h1>Integration: Integration Flow</h1>", client.GetStringAsync(baseUrl + PortalHelper.GetAbsolutePath("?FlowId=" + flowId + "&action=viewapi")).Result);
					string folderPage = baseUrl + "/Folder?id=" + folder.FolderID + "&ForceStudio=true";
					Func<string, string> actionPage = action => client.GetStringAsync(baseUrl + "/Action/RunAction?actionUniqueId=" + Uri.EscapeDataString(action)
						+ "&entityId=" + folder.FolderID + "&className=" + typeof(Folder).FullName + "&ForceStudio=true").Result;
					string lookAndFeel = OpenAction(client, folderPage, "Set Look and Feel", "EditComplete");
					string grid = actionPage(lookAndFeel);
					Assert.Contains("<input name=\"Look and Feel,Color\" />", grid);
					string contextId = Regex.Match(grid, "data-editing-context-id=\"([^\"]*)\"").Groups[1].Value;
					Assert.Equal(HttpStatusCode.OK, client.PostAsync(baseUrl + "/API/ContextProviderService/JS/SetValue", new StringContent(JsonSerializer.Serialize(new { contextProviderRegistrationId = contextId,
						path = new[] { "Look and Feel", "Color" }, value = new { Name = "value", OutputValue = "#FF0000" } }))).Result.StatusCode);
					Assert.Equal(HttpStatusCode.OK, client.PostAsync(baseUrl + "/API/ContextProviderService/JS/EditComplete", new StringContent(JsonSerializer.Serialize(new { contextProviderRegistrationId = contextId, completeType = "Saved" }))).Result.StatusCode);
					Assert.Contains("<input name=\"Look and Feel,Color\" value=\"#FF0000\" />", actionPage(lookAndFeel));
					Assert.Matches("name=\"To Do,Name\" />\\s*<span class=\"error\">Property Name must be supplied", actionPage(OpenAction(client, folderPage, "To Do", "EditComplete")));
				}
				finally
				{
					FolderService.Instance.Delete(new SystemUserContext(), folder.FolderID);
				}
			}
		}

		/// <summary>
		/// The REST service help shows a method's parameters and the form that calls it, and a page
		/// element opens through ShowPage with its part.
		/// </summary>
		[Fact]
		public void TheServiceHelpAndAPageThroughShowPageOpen()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string pageId = ConfigurationStorageService.Instance.CreatePage(new SystemUserContext(), "COMPONENTS FOLDER", "Portal Show Page");
				try
				{
					SilverCanvas canvas = new SilverCanvas();
					((IFormContainerEx)canvas).AddChild(new SystemInformationPart(), new FormComponentInfo());
					ElementRegistration page = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), pageId);
					page.SetData(ObjectGraphSerializer.Serialize(new SilverlightPageViewModel { RootContainer = canvas }));
					orm.Store(page);
					using (HttpClient client = new HttpClient())
					{
						LogIn(client, "admin");
						string help = client.GetStringAsync(baseUrl + "/ServiceHelp/MethodInfo?serviceName=FolderService&methodName=GetSubFolders").Result;
						Assert.Contains("<td>id</td><td>System.String</td>", help);
						Assert.Contains("action=\"/REST/FolderService/GetSubFolders\"", help);

						string shown = client.GetStringAsync(baseUrl + "/Home/ShowPage?pageId=" + pageId).Result;
						Assert.Contains("data-part=\"SystemInformationPart\"", shown);
						Assert.Contains("<h2>System Information</h2>", shown);
					}
				}
				finally
				{
					orm.Delete(orm.Fetch(typeof(ElementRegistration), pageId));
				}
			}
		}

		/// <summary>
		/// A dynamic (mobile) screen's posted action details show their title over the screen they name,
		/// framed with their parameters; details without parameters go to the home page.
		/// </summary>
		[Fact]
		public void TheMobileActionScreenFramesTheScreenItNames()
		{
			Assert.Null(server.Failure);
			string url = Settings.GetSettings().PortalBaseUrl + "/Action/RunActionMobile";
			using (HttpClient client = new HttpClient())
			{
				LogIn(client, "admin");
				ActionDetailsModel details = new ActionDetailsModel { Title = "Home", ControllerName = "Home", ActionName = "Index", ParamsPair = new Dictionary<string, object> { { "id", "SYSTEM FOLDER" } } };
				HttpResponseMessage screen = client.PostAsync(url, new StringContent(JsonSerializer.Serialize(details), System.Text.Encoding.UTF8, "application/json")).Result;
				string page = screen.Content.ReadAsStringAsync().Result;
				Assert.Equal(HttpStatusCode.OK, screen.StatusCode);
				Assert.Contains("<h3>Home</h3>", page);
				Assert.Contains("<iframe src=\"/Home/Index/SYSTEM%20FOLDER\"", page);

				string home = client.PostAsync(url, new StringContent(JsonSerializer.Serialize(new { Title = "Home" }), System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
				Assert.Contains("<ul class=\"folders\">", home);
			}
		}

		/// <summary>
		/// The registration form makes an account only while the portal settings allow
		/// self-registration, and the account then waits for confirmation as the settings say,
		/// whatever the form posts.
		/// </summary>
		[Fact]
		public void SelfRegistrationFollowsThePortalSettings()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
			(bool allow, bool confirm) = (settings.AllowSelfRegisterUsers, settings.RegisteredUsersMustConfirm);
			string email = Guid.NewGuid().ToString("N") + "@testmail.example";
			Dictionary<string, string> form = new Dictionary<string, string>
			{
				{ "EmailAddress", email }, { "ConfirmEmailAddress", email }, { "Password", "register" }, { "ConfirmPassword", "register" }, { "RegisteredUsersMustConfirm", "false" }
			};
			using (HttpClient client = new HttpClient())
			using (UserContextHolder.Register(system))
			{
				try
				{
					(settings.AllowSelfRegisterUsers, settings.RegisteredUsersMustConfirm) = (false, true);
					settings.Store();
					client.PostAsync(Settings.GetSettings().PortalBaseUrl + "/Account/RegisterUser", new FormUrlEncodedContent(form)).Result.Dispose();
					Assert.Null(AccountService.Instance.GetByEmail(system, email));

					settings.AllowSelfRegisterUsers = true;
					settings.Store();
					client.PostAsync(Settings.GetSettings().PortalBaseUrl + "/Account/RegisterUser", new FormUrlEncodedContent(form)).Result.Dispose();
					Assert.False(AccountService.Instance.GetByEmail(system, email).IsConfirmed);
				}
				finally
				{
					(settings.AllowSelfRegisterUsers, settings.RegisteredUsersMustConfirm) = (allow, confirm);
					settings.Store();
				}
			}
		}

		/// <summary>
		/// An account that another has allowed to impersonate it is signed in to the portal as that
		/// account by ImpersonateAccount; the other way round, without that allowance, the caller
		/// stays itself.
		/// </summary>
		[Fact]
		public void AnAccountImpersonatesOnlyWhomItIsAllowedTo()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			Account[] accounts = new Account[2];
			using (UserContextHolder.Register(system))
			{
				for (int i = 0; i < accounts.Length; i++)
				{
					Account account = accounts[i] = new Account();
					account.AccountID = Guid.NewGuid().ToString();
					account.EmailAddress = account.EntityName = account.AccountID + "@testmail.example";
					account.EntityFolderID = "ACCOUNTS FOLDER";
					account.CanUsePortal = true;
					account.AuthenticationType = UserAuthenticationType.Password;
					if (i == 1)
						account.AddImpersontationAccount(accounts[0].AccountID);
					AccountService.Instance.AddNewAccount(system, account, null, "impersonate");
				}
			}
			Assert.Equal("true", Impersonate(accounts[0], accounts[1]));
			Assert.NotEqual("true", Impersonate(accounts[1], accounts[0]));
		}

		/// <summary>
		/// A page template with twelve content areas, edited and saved through its "Edit" action
		/// unchanged, keeps the names of the areas past the tenth.
		/// </summary>
		[Fact]
		public void AnEditedPageTemplateKeepsItsAreasPastTheTenth()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			PageTemplateData data = new PageTemplateData { NVelocityTemplate = "<div></div>" };
			for (int i = 1; i <= 12; i++)
			{
				typeof(PageTemplateData).GetProperty("Text" + i).SetValue(data, new PageTemplateText { Name = "Area " + i });
			}
			PageTemplate template = new PageTemplate { PageTemplateId = Guid.NewGuid().ToString(), EntityName = "Twelve Areas", EntityFolderID = ContentService.TEMPLATES_FOLDER_ID, PageData = data };
			using (UserContextHolder.Register(system))
			{
				EditPageTemplateAction action = new EditPageTemplateAction(template, "Edit", "Edit", null, "Edit");
				((GeneratorBasedContextProvider)ContextProviderRegistration.Get(action.GetContextID(system))).EditComplete(EditCompleteType.Saved);
			}
			Assert.Equal("Area 12", new ORM<PageTemplate>().Fetch(template.PageTemplateId).PageData.Text12.Name);
		}

		/// <summary>
		/// A snippet whose content is not set yet offers its actions, editing its content as empty.
		/// </summary>
		[Fact]
		public void ASnippetWithoutContentOffersItsActions()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				Assert.Contains(new SnippetData { EntityName = "Empty Snippet" }.GetActions(system, new EntityActionType[0]), a => a.Name == "Edit Snippet Content");
			}
		}

		/// <summary>
		/// Opens the page and the action of that name it offers (its view calls the method named), and
		/// gives back the action's unique name.
		/// </summary>
		private static string OpenAction(HttpClient client, string pageUrl, string actionName, string method)
		{
			string page = client.GetStringAsync(pageUrl).Result;
			string link = WebUtility.HtmlDecode(Regex.Matches(page, "href=\"(/Action/RunAction[^\"]*)\"").Select(m => m.Groups[1].Value)
				.First(l => WebUtility.UrlDecode(Regex.Match(l, "actionUniqueId=([^&]*)").Groups[1].Value).Contains("|!~|" + actionName + "|!~|")));
			Assert.Contains(method, client.GetStringAsync(Settings.GetSettings().PortalBaseUrl + WebUtility.HtmlDecode(link)).Result);
			return WebUtility.UrlDecode(Regex.Match(link, "actionUniqueId=([^&]*)").Groups[1].Value);
		}

		/// <summary>
		/// Posts an action's answer to CommonActionService through the JSON API, in the studio portal, as
		/// the action views do.
		/// </summary>
		private static HttpResponseMessage RunAction(HttpClient client, string method, string actionUniqueName, string entityId, string name, object value)
		{
			Dictionary<string, object> body = new Dictionary<string, object> { { "actionUniqueName", actionUniqueName }, { "entityID", entityId } };
			if (name != null)
				body[name] = value;
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Settings.GetSettings().PortalBaseUrl + "/API/CommonActionService/JS/" + method)
			{
				Content = new StringContent(JsonSerializer.Serialize(body), System.Text.Encoding.UTF8, "application/json")
			};
			request.Headers.Add("Force-Studio", "true");
			return client.SendAsync(request).Result;
		}

		/// <summary>
		/// What ImpersonateAccount answers the caller signed in to the portal; the portal then takes the
		/// caller for the target exactly when it answers true.
		/// </summary>
		private static string Impersonate(Account caller, Account target)
		{
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }))
			{
				string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=" + caller.EmailAddress + "&password=impersonate&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
				client.GetAsync(baseUrl + "/Account/Login?sessionId=" + session).Result.Dispose();
				string answer = client.GetAsync(baseUrl + "/Home/ImpersonateAccount?accountId=" + target.AccountID).Result.Content.ReadAsStringAsync().Result;
				string current = client.GetStringAsync(baseUrl + "/REST/AccountService/GetCurrentAccount?outputtype=JSON").Result;
				Assert.Contains(answer == "true" ? target.EmailAddress : caller.EmailAddress, current);
				return answer;
			}
		}

		/// <summary>
		/// Posts the login page's form for the administrator with the password and gives back the page
		/// it leads to.
		/// </summary>
		private static string LogIn(HttpClient client, string password)
		{
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			string login = client.GetStringAsync(baseUrl + "/Account/Login").Result;
			Dictionary<string, string> fields = new Dictionary<string, string>
			{
				{ "Email", "admin@vendor.example" },
				{ "Password", password },
				{ "__RequestVerificationToken", Field(login, "__RequestVerificationToken") }
			};
			string action = WebUtility.HtmlDecode(Regex.Match(login, "<form action=\"([^\"]*)\"").Groups[1].Value);
			return client.PostAsync(baseUrl + action, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
		}

		private static string Field(string page, string name)
		{
			return Regex.Match(page, "name=\"" + name + "\" (?:type=\"hidden\" )?value=\"([^\"]*)\"").Groups[1].Value;
		}
	}
}
