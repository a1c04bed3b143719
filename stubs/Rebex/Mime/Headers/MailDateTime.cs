// Stand-in for Rebex (not served): a date of a mail header.
using System;

namespace Rebex.Mime.Headers
{
	public class MailDateTime
	{
		private readonly DateTimeOffset value;

		public MailDateTime(DateTimeOffset value)
		{
			this.value = value;
		}

		public DateTime UniversalTime
		{
			get { return value.UtcDateTime; }
		}

		public override string ToString()
		{
			return value.ToString("r");
		}
	}
}
