// Stand-in for Rebex (not served): the priority of a mail message.
namespace Rebex.Mail
{
	public enum MailPriority
	{
		Normal,
		Low,
		High
	}
}
