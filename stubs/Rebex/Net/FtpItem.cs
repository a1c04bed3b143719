// Stand-in for Rebex (not served): one entry of a remote FTP or SFTP listing.
using System;

namespace Rebex.Net
{
	public class FtpItem
	{
		internal FtpItem(string name, bool isDirectory, bool isFile, DateTime modified, long length)
		{
			Name = name;
			IsDirectory = isDirectory;
			IsFile = isFile;
			Modified = modified;
			Length = length;
		}

		public string Name { get; private set; }

		public bool IsDirectory { get; private set; }

		public bool IsFile { get; private set; }

		public DateTime Modified { get; private set; }

		public long Length { get; private set; }
	}
}
