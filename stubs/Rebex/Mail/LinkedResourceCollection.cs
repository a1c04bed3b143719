// Stand-in for Rebex (not served): the inline parts of a mail message.
using System.Collections.ObjectModel;

namespace Rebex.Mail
{
	public class LinkedResourceCollection : Collection<LinkedResource>
	{
	}
}
