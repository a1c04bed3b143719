/*
 * Carries an Exchange appointment as a serializable, writable data object for flows. CalendarSteps
 * builds one from each Appointment it finds or creates, and reads its fields back one by one for
 * updates. The Appointment constructor reduces attendees to address strings and copies file
 * attachments into FileData by way of the temp folder.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Decisions.Exchange
{
    [DataContract]
    [Writable]
    public class ExchangeCalendarItem
    {
        [DataMember]
        [WritableValue]
        public string Id { get; set; }
        [DataMember]
        [WritableValue]
        public string Subject { get; set; }
        [DataMember]
        [WritableValue]
        public string Body { get; set; }
        [DataMember]
        [WritableValue]
        public DateTime StartTime { get; set; }
        [DataMember]
        [WritableValue]
        public DateTime EndTime { get; set; }
        [DataMember]
        [WritableValue]
        public string Location { get; set; }
        [DataMember]
        [WritableValue]
        public string[] RequiredAttendees { get; set; }
        [DataMember]
        [WritableValue]
        public string[] OptionalAttendees { get; set; }
        [DataMember]
        [WritableValue]
        public TorveNor.Data.DataTypes.FileData[] Attachments { get; set; }

        public ExchangeCalendarItem()
        {
        }

        public ExchangeCalendarItem(Appointment app)
        {
            // Id stays null when the appointment has no UniqueId.
            if (app.Id != null && !string.IsNullOrEmpty(app.Id.UniqueId))
                Id = app.Id.UniqueId.ToString();
            Subject = app.Subject;
            Body = app.Body;
            StartTime = app.Start;
            EndTime = app.End;
            Location = app.Location;
            // Attendees become bare addresses, so display names and response status are not
            // carried over.
            if (app.RequiredAttendees != null)
                RequiredAttendees = app.RequiredAttendees.Select(att => att.Address).ToArray();
            if (app.OptionalAttendees != null)
                OptionalAttendees = app.OptionalAttendees.Select(att => att.Address).ToArray();
            // With no attachments, Attachments stays null rather than empty;
            // UpdateExchangeCalendarItem treats both cases the same.
            if (app.HasAttachments)
            {
                List<TorveNor.Data.DataTypes.FileData> FileList = new List<TorveNor.Data.DataTypes.FileData>();
                foreach (var Attract in app.Attachments)
                {
                    // Attachments that are not FileAttachment, such as attached items, are
                    // skipped.
                    FileAttachment Attach = Attract as FileAttachment;
                    if (Attach != null)
                    {
                        string TempPath = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
                        // GetFileName drops any directory part of the attachment name, and the
                        // check below skips any name that still resolves outside the temp folder.
                        // For example, a name of ".." resolves to the temp folder's parent and is
                        // skipped.
                        string FilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(TempPath, System.IO.Path.GetFileName(Attract.Name)));
                        string TempDirectory = TempPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                        if (!string.Equals(System.IO.Path.GetDirectoryName(FilePath), TempDirectory, StringComparison.OrdinalIgnoreCase))
                            continue;
                        // Load writes the content to FilePath, which is read straight back. The
                        // FileData name is this full temp path, not the attachment's original
                        // name.
                        Attach.Load(FilePath);
                        FileList.Add(new TorveNor.Data.DataTypes.FileData(FilePath, System.IO.File.ReadAllBytes(FilePath)));
                    }
                }
                Attachments = FileList.ToArray();
            }
        }
    }
}
