// Stand-in for Rebex (not served): the attachments of a mail message.
using System.Collections.ObjectModel;

namespace Rebex.Mail
{
	public class AttachmentCollection : Collection<Attachment>
	{
	}
}
