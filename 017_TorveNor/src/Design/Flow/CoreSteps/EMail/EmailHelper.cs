/*
 * Converts Rebex mail objects into the platform's Email and EmailHeader values. CreateEmail
 * handles a fully downloaded MailMessage, reading every attachment into memory, and every inline
 * resource too on request. CreateEmailHeader handles the lighter POP3 message info. Both share the
 * address and date converters, which map null inputs to an empty array and to null respectively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rebex.Mail;
using Rebex.Mime.Headers;
using Rebex.Net;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps.EMail;

namespace TorveNor.Design.Flow.CoreSteps.Email
{
    /// <summary>
    /// Turns messages read by the POP3 and IMAP steps into the platform's Email and EmailHeader
    /// types.
    /// </summary>
    public static class EmailHelper
    {
        /// <summary>
        /// Attachments always become FileData; inline resources (images of an HTML body) are added
        /// as attachments too when inlineAsAttachments is true.
        /// </summary>
        public static TorveNor.Design.Flow.CoreSteps.EMail.Email CreateEmail(MailMessage message, string uniqueId, bool inlineAsAttachments)
        {
            List<FileData> attachments = new List<FileData>();
            foreach (Attachment attachment in message.Attachments)
            {
                // Each attachment's content is read completely into a byte array; ReadAll disposes
                // the content stream afterwards.
                attachments.Add(new FileData(attachment.FileName, ReadAll(attachment.GetContentStream())));
            }
            if (inlineAsAttachments)
            {
                foreach (LinkedResource resource in message.Resources)
                {
                    attachments.Add(new FileData(resource.FileName, ReadAll(resource.GetContentStream())));
                }
            }

            // HasAttachments is computed after the inline resources are added, so with
            // inlineAsAttachments an HTML mail with one embedded image and no real attachment
            // still reports true.
            TorveNor.Design.Flow.CoreSteps.EMail.EmailHeader header = new TorveNor.Design.Flow.CoreSteps.EMail.EmailHeader
            {
                UniqueId = uniqueId,
                Subject = message.Subject,
                From = ToEmailAddresses(message.From),
                To = ToEmailAddresses(message.To),
                CC = ToEmailAddresses(message.CC),
                ReplyTo = ToEmailAddresses(message.ReplyTo),
                Date = ToEmailDateTime(message.Date),
                HasAttachments = attachments.Count > 0
            };

            return new TorveNor.Design.Flow.CoreSteps.EMail.Email
            {
                Header = header,
                BodyText = message.BodyText,
                BodyHtml = message.BodyHtml,
                Attachments = attachments.ToArray()
            };
        }

        /// <summary>
        /// Only what the POP3 message info holds is filled: id, subject, addresses and date.
        /// </summary>
        public static TorveNor.Design.Flow.CoreSteps.EMail.EmailHeader CreateEmailHeader(Pop3MessageInfo messageInfo)
        {
            // ReplyTo stays unset here, and HasAttachments keeps its default.
            return new TorveNor.Design.Flow.CoreSteps.EMail.EmailHeader
            {
                UniqueId = messageInfo.UniqueId,
                Subject = messageInfo.Subject,
                From = ToEmailAddresses(messageInfo.From),
                To = ToEmailAddresses(messageInfo.To),
                CC = ToEmailAddresses(messageInfo.CC),
                Date = ToEmailDateTime(messageInfo.Date)
            };
        }

        private static EmailAddress[] ToEmailAddresses(MailAddressCollection addresses)
        {
            // Null becomes an empty array, so callers never see a null address list.
            if (addresses == null)
            {
                return new EmailAddress[0];
            }
            // Only the address and the display name are copied.
            return addresses.Select(a => new EmailAddress { Address = a.Address, DisplayName = a.DisplayName }).ToArray();
        }

        private static EmailDateTime ToEmailDateTime(MailDateTime date)
        {
            if (date == null)
            {
                return null;
            }
            // Local time and offset both come from the machine's own time zone at that instant, so
            // daylight saving follows the message date; for example, 12:00 UTC on a machine at
            // UTC+1 in winter gives 13:00 local time with an offset of one hour.
            DateTime universalTime = date.UniversalTime;
            return new EmailDateTime
            {
                UniversalTime = universalTime,
                LocalTime = universalTime.ToLocalTime(),
                TimeZone = TimeZoneInfo.Local.GetUtcOffset(universalTime)
            };
        }

        private static byte[] ReadAll(Stream stream)
        {
            // The using takes ownership of the passed stream and disposes it together with the
            // memory buffer.
            using (stream)
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
