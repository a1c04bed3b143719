using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions.Common;
using Xunit;

namespace TorveNor.Tests
{
	public class UploadFileActionTests
	{
		/// <summary>
		/// An upload action given a fetch method fetches its file through it.
		/// </summary>
		[Fact]
		public void AnUploadActionFetchesItsFileThroughTheGivenMethod()
		{
			FileData fetched = new FileData();
			UploadFileAction action = new UploadFileAction("Upload", null, null, (userContext, entityId) => fetched, "Upload", "File", new TitleDescriptionAndFile { File = new FileData() });

			Assert.Same(fetched, action.FetchFile(null, "entity"));
		}
	}
}
