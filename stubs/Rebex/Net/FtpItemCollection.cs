// Stand-in for Rebex (not served): a remote FTP listing.
using System.Collections.Generic;

namespace Rebex.Net
{
	public class FtpItemCollection : List<FtpItem>
	{
	}
}
