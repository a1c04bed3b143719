// Stand-in for Rebex (not served): the SFTP transfer type; files move byte for byte.
namespace Rebex.Net
{
	public enum SftpTransferType
	{
		Binary
	}
}
