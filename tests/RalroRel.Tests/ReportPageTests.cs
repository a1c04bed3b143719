using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using NorbeTix.UI.Forms;
using RalroRel.Models;
using TorveNor.Data.ORMapper;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Form;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.Dimensions;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Designers.Forms.Containers;
using Xunit;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class ReportPageTests
	{
		private readonly ServerFixture server;

		public ReportPageTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The report over the accounts (as BootTests builds it), opened by the signed-in admin through
		/// the portal's report viewer (HtmlPage/Page/RenderReportPartial and its view): the page lists
		/// the admin account as a row.
		/// </summary>
		[Fact]
		public void TheReportViewerListsTheAdminAccount()
		{
			Assert.Null(server.Failure);
			WithAccountsReport(reportId =>
			{
				string html = SignedIn(client => OpenReport(client, reportId));
				Assert.Contains("<td>admin@vendor.example</td>", html);
			});
		}

		/// <summary>
		/// A folder page built with the platform's classes (a page element whose canvas holds a report
		/// viewer part over the accounts report, and the folder's page data) opens through
		/// PageController.Index and shows its part with the admin row.
		/// </summary>
		[Fact]
		public void AFolderPageShowsItsReportViewerPart()
		{
			Assert.Null(server.Failure);
			WithAccountsReport(reportId =>
			{
				DynamicORM orm = new DynamicORM();
				Folder folder = new Folder(SequentialGuid.NewGuid().ToString(), "Report Page Folder", "COMPONENTS FOLDER");
				orm.Store(folder);
				string pageId = ConfigurationStorageService.Instance.CreatePage(new SystemUserContext(), folder.FolderID, "Accounts Page");
				try
				{
					SilverCanvas canvas = new SilverCanvas();
					((IFormContainerEx)canvas).AddChild(new ReportViewerPart { DefaultReportID = reportId, DefaultFolderID = "COMPONENTS FOLDER" }, new FormComponentInfo());
					ElementRegistration page = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), pageId);
					page.SetData(ObjectGraphSerializer.Serialize(new SilverlightPageViewModel { RootContainer = canvas }));
					orm.Store(page);
					EntityActionsFolderBehavior.EnsurePageData(folder.FolderID, page);

					string html = SignedIn(client => Html(client.GetAsync(Settings.GetSettings().PortalBaseUrl + "/HtmlPage/Page/Index?folderId=" + folder.FolderID).Result));
					Assert.Contains("<h1>Accounts Page</h1>", html);
					Assert.Contains("data-part=\"ReportViewerPart\"", html);
					Assert.Contains("<td>admin@vendor.example</td>", html);
				}
				finally
				{
					orm.Delete(orm.Fetch(typeof(PageData), pageId + ".data"));
					orm.Delete(orm.Fetch(typeof(ElementRegistration), pageId));
					orm.Delete(folder);
				}
			});
		}

		/// <summary>
		/// A filter that the report's URL sets (ReportViewContext hands it the page's query) takes its
		/// value from the query its example shows, "Name.Value=...", and from the bare name.
		/// </summary>
		[Fact]
		public void AFilterTakesItsValueFromTheQueryItsExampleShows()
		{
			TextFieldFilter text = new TextFieldFilter { Name = "First Name Equals" };
			text.ProcessQueryString(text.GetExampleQueryParameters().Replace(" ", "%20") + "Lalita");
			Assert.Equal("Lalita", text.Value);
			NumericFieldFilter<int> number = new NumericFieldFilter<int> { Name = "Total" };
			number.ProcessQueryString(number.GetExampleQueryParameters().Replace("=0", "=5"));
			Assert.Equal(5, number.Value);
			number.ProcessQueryString("Total=7");
			Assert.Equal(7, number.Value);
		}

		/// <summary>
		/// The viewer's Export link (GetPrintReportWindow: the print dialog, its output the default
		/// Excel template), PrintButtonPreview (the export job) and PrintHandler (the file): the
		/// spreadsheet holds the admin row.
		/// </summary>
		[Fact]
		public void TheReportExportsToASpreadsheetHoldingTheAdminRow()
		{
			Assert.Null(server.Failure);
			WithAccountsReport(reportId =>
			{
				string baseUrl = Settings.GetSettings().PortalBaseUrl;
				string sheet = SignedIn(client =>
				{
					string export = WebUtility.HtmlDecode(Regex.Match(OpenReport(client, reportId), "href=\"([^\"]*GetPrintReportWindow[^\"]*)\"").Groups[1].Value);
					string dialog = Html(client.GetAsync(baseUrl + export).Result);
					Assert.Contains("Default Excel Template", dialog);
					string printContextId = Regex.Match(dialog, "data-editing-context-id=\"([^\"]+)\"").Groups[1].Value;
					string query = JsonSerializer.Deserialize<string>(Html(client.GetAsync(baseUrl + "/HtmlPage/Page/PrintButtonPreview?PrintContextId=" + printContextId).Result));
					using (ZipArchive xlsx = new ZipArchive(new MemoryStream(client.GetByteArrayAsync(baseUrl + "/PrintHandler" + query).Result)))
						return new StreamReader(xlsx.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd();
				});
				Assert.Contains("admin@vendor.example", sheet);
			});
		}

		/// <summary>
		/// The matrix part of the report's view (RenderMatrixPartView on the viewer's context): its cells,
		/// a row per account by the email address dimension, the admin's among them.
		/// </summary>
		[Fact]
		public void TheMatrixPartShowsItsCells()
		{
			Assert.Null(server.Failure);
			WithAccountsReport(reportId =>
			{
				string html = SignedIn(client =>
				{
					string contextId = Regex.Match(OpenReport(client, reportId), "ReportContextId=([^&\"]+)").Groups[1].Value;
					return Html(client.PostAsync(Settings.GetSettings().PortalBaseUrl + "/HtmlPage/Page/RenderMatrixPartView", new StringContent(JsonSerializer.Serialize(new { ReportContextId = contextId, FolderId = "COMPONENTS FOLDER" }), Encoding.UTF8, "application/json")).Result);
				});
				Assert.Matches("<th>admin@vendor.example</th>\\s*<td>1</td>", html);
			});
		}

		/// <summary>
		/// Sorting through the viewer: the email column's header form posted as the viewer posts it
		/// (to UpdateReport, with the columns JSON) sorts the rows one way; the same header in the
		/// answer sorts them the other way. A page holds 50 rows, so only the rows on both pages are
		/// compared.
		/// </summary>
		[Fact]
		public void TheReportViewerSortsAscendingThenDescending()
		{
			Assert.Null(server.Failure);
			WithAccountsReport(reportId =>
			{
				string[][] orders = SignedIn(client =>
				{
					string ascending = Html(client.PostAsync(Settings.GetSettings().PortalBaseUrl + "/HtmlPage/Page/UpdateReport", HeaderForm(OpenReport(client, reportId))).Result);
					string descending = Html(client.PostAsync(Settings.GetSettings().PortalBaseUrl + "/HtmlPage/Page/UpdateReport", HeaderForm(ascending)).Result);
					return new[] { ascending, descending }.Select(html => Regex.Matches(html, "<td>([^<]*)</td>").Select(m => m.Groups[1].Value).ToArray()).ToArray();
				});
				Assert.Contains("admin@vendor.example", orders[0]);
				Assert.NotEqual(orders[0][0], orders[1][0]);
				Assert.Equal(orders[0].Where(orders[1].Contains).Reverse(), orders[1].Where(orders[0].Contains));
			});
		}

		/// <summary>
		/// The grid configuration of a viewer part that allows grouping, its report grouped by a field
		/// with no column and by the email address column: it groups by the column that is there.
		/// </summary>
		[Fact]
		public void AGroupOnAFieldWithNoColumnIsSkippedByTheGridConfiguration()
		{
			Assert.Null(server.Failure);
			ReportViewCommonModel model = new ReportViewCommonModel(new ReportViewerPart { AllowGrouping = true });
			model.ReportContextInfo.ReportName = "Report Page Accounts";
			model.ReportContextInfo.Columns = new[] { new ReportColumnInfo { FieldName = "email_address" } };
			model.ReportContextInfo.Groups = new[] { "last_name", "email_address" };
			Assert.Equal(new[] { "email_address_SPLITTER_0" }, new ReportViewConfigurationModel(model).DefaultGrouping);
		}

		/// <summary>
		/// A report's table template with two cells in a row, each spanning to the row's end: the first
		/// covers the second and keeps its span.
		/// </summary>
		[Fact]
		public void OfTwoCellsSpanningToTheRowsEndTheFirstStaysWithItsSpan()
		{
			Func<int, CellTemplate> cell = column => new CellTemplate { Column = column, SpanDirection = SpanDirection.Horizontal, ColumnSpanBehavior = SpanBehavior.AllCells, Items = new CellDataTemplate[] { new CellTextTemplate { Text = "Cell " + column } } };
			TableGrid grid = new TableView().BuildTableLayout(null, new TableTemplate { Cells = new[] { cell(0), cell(1) } }, null);
			Assert.Equal(2, Assert.Single(grid.Children).ColumnSpan);
		}

		/// <summary>
		/// The JSON the viewer posts for the first header form of the page: its hidden fields, those
		/// marked data-json as JSON values.
		/// </summary>
		private static StringContent HeaderForm(string html)
		{
			string form = Regex.Match(html, "<th>\\s*<form.*?</form>", RegexOptions.Singleline).Value;
			var fields = Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" value=\"([^\"]*)\"( data-json=\"true\")?").ToDictionary(m => m.Groups[1].Value, m => m.Groups[3].Success ? JsonDocument.Parse(WebUtility.HtmlDecode(m.Groups[2].Value)).RootElement : JsonSerializer.SerializeToElement(WebUtility.HtmlDecode(m.Groups[2].Value)));
			return new StringContent(JsonSerializer.Serialize(fields), Encoding.UTF8, "application/json");
		}

		/// <summary>
		/// The report viewer's page of the report (RenderReportPartial).
		/// </summary>
		private static string OpenReport(HttpClient client, string reportId)
		{
			return Html(client.PostAsync(Settings.GetSettings().PortalBaseUrl + "/HtmlPage/Page/RenderReportPartial", new StringContent(JsonSerializer.Serialize(new { ReportId = reportId, FolderId = "COMPONENTS FOLDER" }), Encoding.UTF8, "application/json")).Result);
		}

		/// <summary>
		/// Runs the check with the id of a report over the account data source of TorveNor.Services.Core
		/// with the email address column, stored as a report element.
		/// </summary>
		private static void WithAccountsReport(Action<string> check)
		{
			ReportDefinition report = new ReportDefinition { ReportName = "Report Page Accounts" };
			IReportFilter dataSource = (IReportFilter)Activator.CreateInstance(Type.GetType("TorveNor.Services.Core.ReportService.AccountFilters.AccountDataSource, TorveNor.Services.Core", true));
			dataSource.Report = report;
			report.AddFilter(dataSource, false);
			report.AddColumn("email_address");
			report.MatrixDefinition = new MatrixDefinition(new AbstractDimension[] { new ByValueDimension("email_address", SortOrder.Ascending) }, new AbstractDimension[] { new AllDimension() });

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateReportWithId(new SystemUserContext(), SequentialGuid.NewGuid().ToString(), "COMPONENTS FOLDER", report.ReportName);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(report));
				orm.Store(registration);
				try
				{
					check(elementId);
				}
				finally
				{
					orm.Delete(registration);
				}
			}
		}

		/// <summary>
		/// The work's result, done by the admin signed in to the portal (the REST login's session
		/// handed to Account/Login, as the portal signs a session in).
		/// </summary>
		private static T SignedIn<T>(Func<HttpClient, T> work)
		{
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }))
			{
				string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
				client.GetAsync(baseUrl + "/Account/Login?sessionId=" + session).Result.Dispose();
				return work(client);
			}
		}

		/// <summary>
		/// The answer's page; it must be 200 OK.
		/// </summary>
		private static string Html(HttpResponseMessage response)
		{
			string html = response.Content.ReadAsStringAsync().Result;
			Assert.True(response.StatusCode == HttpStatusCode.OK, html);
			return html;
		}
	}
}
