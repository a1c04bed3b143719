using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class PortedHandlerTests
	{
		private readonly ServerFixture server;

		public PortedHandlerTests(ServerFixture server)
		{
			this.server = server;
		}

		private static string Login(HttpClient client, string baseUrl)
		{
			string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
			return JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
		}

		/// <summary>
		/// ThemeController's style sheets: Css fills the css.vm template (no theme image colours: the
		/// default background), MobileCss fills MobilCss.vm from the brushes of the "Default" theme
		/// that the core module's install step imports.
		/// </summary>
		[Fact]
		public void TheThemeStyleSheetsAreFilledFromTheDefaultTheme()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client, baseUrl);

				HttpResponseMessage css = client.GetAsync(baseUrl + "/Theme/Css?SessionID=" + session).Result;
				Assert.Equal("text/css", css.Content.Headers.ContentType.MediaType);
				Assert.Contains("body { background: #667380 url(css/images/bg.gif) repeat-x; }", css.Content.ReadAsStringAsync().Result);

				string mobile = client.GetStringAsync(baseUrl + "/Theme/MobileCss?SessionID=" + session).Result;
				Assert.Contains(".ui-page, .ui-content { Background:rgba(242, 242, 242, 1); }", mobile);
			}
		}

		/// <summary>
		/// A theme image is the document it names; an unknown document is not found.
		/// </summary>
		[Fact]
		public void TheThemeImageIsTheDocumentItNames()
		{
			Assert.Null(server.Failure);
			byte[] image = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
			SystemUserContext system = new SystemUserContext();
			string id;
			using (UserContextHolder.Register(system))
			{
				id = DocumentService.Instance.AddDocument(system, "THEMES_SYSTEM_FOLDER", new TitleDescriptionAndFile { Title = "Theme Image", File = new FileData("image.png", image) });
			}
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client, baseUrl);
				HttpResponseMessage answer = client.GetAsync(baseUrl + "/Theme/Image?documentId=" + id + "&SessionID=" + session).Result;
				Assert.Equal("image/png", answer.Content.Headers.ContentType.MediaType);
				Assert.Equal(image, answer.Content.ReadAsByteArrayAsync().Result);

				Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(baseUrl + "/Theme/Image?documentId=" + Guid.NewGuid() + "&SessionID=" + session).Result.StatusCode);
			}
		}

		/// <summary>
		/// The HtmlPage designer's quick add column list: the columns a report offers, the one it shows
		/// marked used.
		/// </summary>
		[Fact]
		public void TheQuickAddColumnListMarksTheReportsColumns()
		{
			Assert.Null(server.Failure);
			ReportDefinition report = new ReportDefinition { ReportName = "Quick Add Accounts" };
			IReportFilter dataSource = (IReportFilter)Activator.CreateInstance(Type.GetType("TorveNor.Services.Core.ReportService.AccountFilters.AccountDataSource, TorveNor.Services.Core", true));
			dataSource.Report = report;
			report.AddFilter(dataSource, false);
			report.AddColumn("email_address");
			string contextId = InMemoryRegistration.AddObjectToRegistration(report);

			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string answer = client.GetStringAsync(baseUrl + "/HtmlPage/Designer/GetQuickAddColumnStep?reportContextId=" + contextId + "&SessionID=" + Login(client, baseUrl)).Result;
				JsonElement[] columns = JsonDocument.Parse(answer).RootElement.EnumerateArray().ToArray();
				Assert.True(columns.Single(c => c.GetProperty("FieldName").GetString() == "email_address").GetProperty("IsUsed").GetBoolean());
				Assert.Contains(columns, c => !c.GetProperty("IsUsed").GetBoolean());
			}
		}

		/// <summary>
		/// The portal lock style sheet: the PortalLock-styles view renders the Default theme's page brush
		/// through ThemeViewModel as rgba.
		/// </summary>
		[Fact]
		public void ThePortalLockStylesComeFromTheThemeView()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string styles = client.GetStringAsync(baseUrl + "/Theme/IndexPortalLock?themeName=Default&SessionID=" + Login(client, baseUrl)).Result;
				Assert.Contains("background-color: rgba(242, 242, 242, 1)", styles);
			}
		}

		/// <summary>
		/// The flow designer opened in a layer shows the flow's name, read from its element registration
		/// (an empty flow id is refused), and its side bar shows the property grid of the flow opened for
		/// editing.
		/// </summary>
		[Fact]
		public void TheFlowDesignerShowsTheFlowOpened()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			string id;
			using (UserContextHolder.Register(system))
			{
				Flow flow = new Flow("Designer Test Flow " + Guid.NewGuid().ToString("N"));
				id = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), "COMPONENTS FOLDER", flow.Name);
				ConfigurationStorageService.Instance.SaveWithHistory(system, ConfigurationStorageService.Instance.GetByID(system, id), ObjectGraphSerializer.Serialize(flow), null, null);
			}
			string name = ConfigurationStorageService.Instance.GetByID(system, id).Name;
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client, baseUrl);
				string page = client.GetStringAsync(baseUrl + "/FlowDesigner/FlowDesigner?inLayer=true&flowId=" + id + "&SessionID=" + session).Result;
				Assert.Contains("<h1>Flow: " + name + "</h1>", page);

				Assert.NotEqual(HttpStatusCode.OK, client.GetAsync(baseUrl + "/FlowDesigner/FlowDesigner?flowId=&SessionID=" + session).Result.StatusCode);

				// The designer's side bar: the property grid of the flow opened for editing.
				string flowSessionId = TorveNor.Design.Flow.Service.FlowEditService.Instance.OpenFlowForEditing(system, id).FlowSessionId;
				string grid = client.GetStringAsync(baseUrl + "/FlowDesigner/GetContextEditorForFlow?flowSessionId=" + flowSessionId + "&SessionID=" + session).Result;
				Assert.Contains("data-editing-context-id=\"FLOW|", grid);
				Assert.Contains(">Flow Input Data</dt>", grid);
			}
		}

		/// <summary>
		/// A picker demo: the folder picker's settings come from the platform's entity picker service.
		/// </summary>
		[Fact]
		public void TheFolderPickerDemoShowsThePickerSettings()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string page = client.GetStringAsync(baseUrl + "/Demo/FolderPicker?SessionID=" + Login(client, baseUrl)).Result;
				Assert.Contains("<h1>Demo: FolderPickerModel</h1>", page);
				Assert.Contains("TorveNor.ServiceLayer.Services.Folder.Folder", page);
			}
		}
	}
}
