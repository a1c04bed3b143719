using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Form.SimpleDataForms;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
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
