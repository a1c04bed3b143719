/*
 * Runs the command-line Create Folder handler against the server. The handler is given a session
 * logged in through the JSON API and a parent folder. It creates a folder named by the -name
 * argument, the folder service client then finds that folder, and the handler refuses a call with
 * no arguments.
 */
using System;
using System.IO;
using System.Linq;
using TorveNor;
using TorveNor.Services.CLI.Folders;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class CommandLineActionTests
	{
		private readonly ServerFixture server;

		public CommandLineActionTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The command-line Create Folder handler, logged in through the JSON API as the host logs in,
		/// creates a folder under another through the folder service client; without -name it is
		/// refused.
		/// </summary>
		[Fact]
		public void TheCreateFolderHandlerCreatesAFolderUnderAnotherAndRefusesAMissingName()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			// A static setting: folder service clients created after this point call this server.
			BaseRestService.DefaultServiceBaseUrl = baseUrl;
			// Logs in through the JSON API with password credentials and gets back the session
			// user context that the handler uses.
			SessionUserContext user = RestServiceHelper.Call<SessionUserContext>(baseUrl + "/API/AccountService/JS/LoginUser",
				new RestParameter("context", new PasswordCredentialsUserContext { UserID = "admin@vendor.example", Password = "admin" }));
			string name = "CLI " + Guid.NewGuid().ToString("N");

			CreateFolderActionHandler handler = new CreateFolderActionHandler();
			handler.SetUserContext(user);
			// The parent folder is given as an entity id and a type name.
			handler.SetEntityID("APPLICATIONS FOLDER", typeof(Folder).FullName);
			StringWriter output = new StringWriter();
			// ParseArgs turns "-name" and its value into one argument, keyed by name in the
			// dictionary. The handler gets no input and writes its output to the StringWriter.
			handler.Execute(Argument.ParseArgs(new[] { "-name", name }).ToDictionary(a => a.Name), TextReader.Null, output);

			Assert.Contains("successfully created", output.ToString());
			// The new folder is looked up through the client by parent id and name, so the check
			// does not rest on the handler's output alone.
			Assert.NotNull(new FolderServiceClient().GetFolderByParentIDAndName(user, "APPLICATIONS FOLDER", name));

			// With no arguments the handler throws a plain Exception with exactly this message.
			Exception refused = Assert.Throws<Exception>(() => handler.Execute(Argument.ParseArgs(new string[0]).ToDictionary(a => a.Name), TextReader.Null, output));
			Assert.Equal("argument -name must be specified", refused.Message);
		}
	}
}
