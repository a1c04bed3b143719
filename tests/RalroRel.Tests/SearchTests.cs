using System.Linq;
using System.Net.Http;
using System.Text.Json;
using TorveNor.ServiceLayer;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class SearchTests
	{
		private readonly ServerFixture server;

		public SearchTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The search box's suggestions through SearchController's route: the platform's entity search
		/// finds the admin account by a part of its name, with its type.
		/// </summary>
		[Fact]
		public void TheSearchSuggestsEntitiesFoundByName()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

				string answer = client.GetStringAsync(baseUrl + "/Search/GetSuggestions?searchTerm=Admin&SessionID=" + session).Result;
				JsonElement account = JsonDocument.Parse(answer).RootElement.EnumerateArray().Single(s => s.GetProperty("Id").GetString() == "ADMINISTRATOR ACCOUNT");

				Assert.Equal("admin@vendor.example", account.GetProperty("Name").GetString());
				Assert.Equal("Account", account.GetProperty("ShortTypeName").GetString());
			}
		}
	}
}
