// Stand-in for Rebex (not served): the selected IMAP folder and its message counts.
using MailKit;
using MailKit.Search;

namespace Rebex.Net
{
	public class ImapFolder
	{
		private readonly IMailFolder folder;

		internal ImapFolder(IMailFolder folder)
		{
			this.folder = folder;
		}

		public int TotalMessageCount
		{
			get { return folder.Count; }
		}

		public int NotSeenMessageCount
		{
			get { return folder.Search(SearchQuery.NotSeen).Count; }
		}
	}
}
