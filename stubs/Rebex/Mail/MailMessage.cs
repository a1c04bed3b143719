// Stand-in for Rebex (not served): a mail message, read from and written to MimeKit's MimeMessage.
using System;
using System.IO;
using System.Linq;
using MimeKit;
using Rebex.Mime.Headers;

namespace Rebex.Mail
{
	public class MailMessage
	{
		private MailAddressCollection from = new MailAddressCollection();
		private MailAddressCollection to = new MailAddressCollection();
		private MailAddressCollection cc = new MailAddressCollection();
		private MailAddressCollection bcc = new MailAddressCollection();
		private MailAddressCollection replyTo = new MailAddressCollection();

		public MailMessage()
		{
			Attachments = new AttachmentCollection();
			Resources = new LinkedResourceCollection();
			Priority = MailPriority.Normal;
		}

		public MailAddressCollection From
		{
			get { return from; }
			set { from = value ?? new MailAddressCollection(); }
		}

		public MailAddressCollection To
		{
			get { return to; }
			set { to = value ?? new MailAddressCollection(); }
		}

		public MailAddressCollection CC
		{
			get { return cc; }
			set { cc = value ?? new MailAddressCollection(); }
		}

		public MailAddressCollection Bcc
		{
			get { return bcc; }
			set { bcc = value ?? new MailAddressCollection(); }
		}

		public MailAddressCollection ReplyTo
		{
			get { return replyTo; }
			set { replyTo = value ?? new MailAddressCollection(); }
		}

		public string Subject { get; set; }

		public string BodyText { get; set; }

		public string BodyHtml { get; set; }

		public MailPriority Priority { get; set; }

		public MailDateTime Date { get; set; }

		public MessageId MessageId { get; set; }

		public AttachmentCollection Attachments { get; private set; }

		public LinkedResourceCollection Resources { get; private set; }

		internal static MailMessage FromMimeMessage(MimeMessage mime)
		{
			var message = new MailMessage();
			message.Read(mime);
			return message;
		}

		private void Read(MimeMessage mime)
		{
			From = MailAddressCollection.From(mime.From);
			To = MailAddressCollection.From(mime.To);
			CC = MailAddressCollection.From(mime.Cc);
			Bcc = MailAddressCollection.From(mime.Bcc);
			ReplyTo = MailAddressCollection.From(mime.ReplyTo);
			Subject = mime.Subject;
			BodyText = mime.TextBody;
			BodyHtml = mime.HtmlBody;
			Date = new MailDateTime(mime.Date);
			MessageId = string.IsNullOrEmpty(mime.MessageId) ? null : new MessageId(mime.MessageId);
			switch (mime.Priority)
			{
				case MessagePriority.Urgent:
					Priority = MailPriority.High;
					break;
				case MessagePriority.NonUrgent:
					Priority = MailPriority.Low;
					break;
				default:
					Priority = MailPriority.Normal;
					break;
			}

			Attachments.Clear();
			foreach (var part in mime.Attachments.OfType<MimePart>())
				Attachments.Add(new Attachment(Decode(part), part.FileName, part.ContentType.MimeType));

			Resources.Clear();
			foreach (var part in mime.BodyParts.OfType<MimePart>().Where(p => !p.IsAttachment && !string.IsNullOrEmpty(p.ContentId)))
				Resources.Add(new LinkedResource(Decode(part), part.ContentType.MimeType) { ContentId = new MessageId(part.ContentId), FileName = part.FileName });
		}

		private static byte[] Decode(MimePart part)
		{
			using (var memory = new MemoryStream())
			{
				part.Content?.DecodeTo(memory);
				return memory.ToArray();
			}
		}

		internal MimeMessage ToMimeMessage()
		{
			var mime = new MimeMessage();
			From.CopyTo(mime.From);
			To.CopyTo(mime.To);
			CC.CopyTo(mime.Cc);
			Bcc.CopyTo(mime.Bcc);
			ReplyTo.CopyTo(mime.ReplyTo);
			mime.Subject = Subject ?? string.Empty;
			mime.Date = Date == null ? DateTimeOffset.Now : new DateTimeOffset(Date.UniversalTime);
			if (MessageId != null)
				mime.MessageId = MessageId.Id;
			if (Priority == MailPriority.High)
				mime.Priority = MessagePriority.Urgent;
			else if (Priority == MailPriority.Low)
				mime.Priority = MessagePriority.NonUrgent;

			var builder = new BodyBuilder();
			builder.TextBody = BodyText;
			builder.HtmlBody = BodyHtml;
			foreach (var resource in Resources)
			{
				var part = builder.LinkedResources.Add(resource.FileName ?? resource.ContentId?.Id ?? "resource", resource.Content, ContentType.Parse(resource.MediaType ?? "application/octet-stream"));
				if (resource.ContentId != null)
					part.ContentId = resource.ContentId.Id;
			}
			foreach (var attachment in Attachments)
				builder.Attachments.Add(attachment.FileName ?? "attachment", attachment.Content, ContentType.Parse(attachment.MediaType ?? "application/octet-stream"));
			mime.Body = builder.ToMessageBody();
			return mime;
		}
	}
}
