using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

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
			ReportDefinition report = new ReportDefinition { ReportName = "Report Page Accounts" };
			IReportFilter dataSource = (IReportFilter)Activator.CreateInstance(Type.GetType("TorveNor.Services.Core.ReportService.AccountFilters.AccountDataSource, TorveNor.Services.Core", true));
			dataSource.Report = report;
			report.AddFilter(dataSource, false);
			report.AddColumn("email_address");

			DynamicORM orm = new DynamicORM();
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateReportWithId(new SystemUserContext(), SequentialGuid.NewGuid().ToString(), "COMPONENTS FOLDER", report.ReportName);
				ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(report));
				orm.Store(registration);
				try
				{
					string baseUrl = Settings.GetSettings().PortalBaseUrl;
					using (HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }))
					{
						string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
						string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
						client.GetAsync(baseUrl + "/Account/Login?sessionId=" + session).Result.Dispose();

						string body = JsonSerializer.Serialize(new { ReportId = elementId, FolderId = "COMPONENTS FOLDER" });
						HttpResponseMessage page = client.PostAsync(baseUrl + "/HtmlPage/Page/RenderReportPartial", new StringContent(body, Encoding.UTF8, "application/json")).Result;
						string html = page.Content.ReadAsStringAsync().Result;
						Assert.Equal(HttpStatusCode.OK, page.StatusCode);
						Assert.Contains("<td>admin@vendor.example</td>", html);
					}
				}
				finally
				{
					orm.Delete(registration);
				}
			}
		}
	}
}
