/*
 * Exposes calendar operations on an Exchange mailbox as static flow steps: search a date range,
 * create, update and delete appointments. Each method gets an ExchangeService from
 * Utilities.GetExchangeService and does nothing when that returns null, so search then yields an
 * empty array and create yields null. Appointments move in and out as ExchangeCalendarItem
 * objects. Update and delete bind by that object's Id, the Exchange UniqueId, so an item must
 * first come from search or create. Every failure is logged to the shared log and rethrown wrapped
 * in a step-specific message, with the original exception kept as the inner one.
 */
using TorveNor.Design.Flow;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Exchange
{
    [AutoRegisterMethodsOnClass(true, "Integration/Exchange Web Services")]
    public class CalendarSteps
    {
        /// <summary>
        /// Shared by all steps in the class; ContactSteps uses the same log name, so both write
        /// under one category.
        /// </summary>
        static TorveNor.Log log = new TorveNor.Log("Exchange Web Services");

        /// <summary>
        /// Limit caps how many appointments the CalendarView returns between StartTime and EndTime;
        /// a calendar view lists recurring meetings as separate occurrences in that range.
        /// </summary>
        public static ExchangeCalendarItem[] SearchExchangeCalendar(ExchangeServerDefinition ExchangeServer, DateTime StartTime, DateTime EndTime, int Limit)
        {
            List<ExchangeCalendarItem> ItemList = new List<ExchangeCalendarItem>();
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    // Binding with an empty PropertySet fetches only the folder's identity, which
                    // is all FindAppointments needs.
                    CalendarFolder calendar = CalendarFolder.Bind(Service, WellKnownFolderName.Calendar, new PropertySet());
                    CalendarView CalView = new CalendarView(StartTime, EndTime, Limit);
                    // The view asks only for subject, start and end to keep the search response
                    // small; full details come from the per-item Bind below.
                    CalView.PropertySet = new PropertySet(ItemSchema.Subject, AppointmentSchema.Start, AppointmentSchema.End);
                    FindItemsResults<Appointment> Results = calendar.FindAppointments(CalView);
                    foreach (Appointment Item in Results)
                    {
                        // Bind costs one server call per result: it loads the properties the view
                        // left out, such as body, location and attendees. Five matches therefore
                        // cost six requests in all.
                        Appointment Cal = Appointment.Bind(Service, Item.Id);
                        if (Cal != null)
                            ItemList.Add(new ExchangeCalendarItem(Cal));
                    }
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = "Search Exchange Calendar error.";
                log.Error(e, ErrorMessage);
                // Wrapping keeps the original error as InnerException, so callers see one message
                // per step with the Exchange cause beneath it.
                throw new Exception(ErrorMessage, e);
            }
            return ItemList.ToArray();
        }

        public static ExchangeCalendarItem CreateExchangeCalendarItem(ExchangeServerDefinition ExchangeServer, string Subject, string Body, DateTime StartTime, DateTime EndTime, string Location, string[] RequiredAttendees, string[] OptionalAttendees, TorveNor.Data.DataTypes.FileData[] Attachments = null)
        {
            ExchangeCalendarItem CalItem = null;
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    // The appointment exists only locally until Save; every property and
                    // attachment must be set before that call.
                    Appointment Item = new Appointment(Service);
                    Item.Subject = Subject;
                    Item.Body = Body;
                    Item.Start = StartTime;
                    Item.End = EndTime;
                    if (!string.IsNullOrEmpty(Location))
                        Item.Location = Location;
                    // Invitations go out only when at least one required or optional attendee is
                    // added; otherwise the appointment is saved to the organiser's calendar alone.
                    SendInvitationsMode Mode = SendInvitationsMode.SendToNone;
                    if (RequiredAttendees != null && RequiredAttendees.Length > 0)
                    {
                        foreach (string Att in RequiredAttendees)
                            Item.RequiredAttendees.Add(Att);
                        Mode = SendInvitationsMode.SendToAllAndSaveCopy;
                    }
                    if (OptionalAttendees != null && OptionalAttendees.Length > 0)
                    {
                        foreach (string Att in OptionalAttendees)
                            Item.OptionalAttendees.Add(Att);
                        Mode = SendInvitationsMode.SendToAllAndSaveCopy;
                    }
                    // Attachments are added before Save so they are uploaded with the new item.
                    if (Attachments != null && Attachments.Length > 0)
                    {
                        foreach (var Attach in Attachments)
                            Item.Attachments.AddFileAttachment(Attach.FileName, Attach.Contents);
                    }
                    Item.Save(Mode);
                    // Save has assigned the server Id by this point, and the returned
                    // ExchangeCalendarItem copies it for later update or delete calls.
                    CalItem = new ExchangeCalendarItem(Item);
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = "Create Exchange Calendar Item error.";
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
            return CalItem;
        }

        public static void UpdateExchangeCalendarItem(ExchangeServerDefinition ExchangeServer, ExchangeCalendarItem CalendarItem)
        {
            // A null item is ignored rather than reported, which also keeps CalendarItem.Id
            // readable in the catch block below.
            if (CalendarItem == null)
                return;
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    Appointment Item = Appointment.Bind(Service, new ItemId(CalendarItem.Id));
                    if (Item != null)
                    {
                        // Every field is overwritten from CalendarItem, so a null Body or Location
                        // clears that value on the server, unlike create, which skips an empty
                        // Location.
                        Item.Subject = CalendarItem.Subject;
                        Item.Body = CalendarItem.Body;
                        Item.Location = CalendarItem.Location;
                        Item.Start = CalendarItem.StartTime;
                        Item.End = CalendarItem.EndTime;
                        // Attendee and attachment collections are cleared and rebuilt, so the
                        // passed arrays are the complete new lists. For example, an appointment
                        // with 3 required attendees updated with RequiredAttendees ["a@x"] ends
                        // with 1, and a null array removes them all.
                        Item.RequiredAttendees.Clear();
                        if (CalendarItem.RequiredAttendees != null && CalendarItem.RequiredAttendees.Length > 0)
                        {
                            foreach (string Att in CalendarItem.RequiredAttendees)
                                Item.RequiredAttendees.Add(Att);
                        }
                        Item.OptionalAttendees.Clear();
                        if (CalendarItem.OptionalAttendees != null && CalendarItem.OptionalAttendees.Length > 0)
                        {
                            foreach (string Att in CalendarItem.OptionalAttendees)
                                Item.OptionalAttendees.Add(Att);
                        }
                        Item.Attachments.Clear();
                        if (CalendarItem.Attachments != null && CalendarItem.Attachments.Length > 0)
                        {
                            foreach (var Attach in CalendarItem.Attachments)
                                Item.Attachments.AddFileAttachment(Attach.FileName, Attach.Contents);
                        }
                        Item.Update(ConflictResolutionMode.AutoResolve);
                    }
                    else
                        throw new Exception(string.Format("Error: Calendar Item with ID {0} not found in Exchange", CalendarItem.Id));
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = string.Format("Update Exchange Calendar Item error. ID: {0}", CalendarItem.Id);
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
        }

        public static void DeleteExchangeCalendarItem(ExchangeServerDefinition ExchangeServer, string CalendarItemId)
        {
            // A null or empty Id is a silent no-op.
            if (string.IsNullOrEmpty(CalendarItemId))
                return;
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    Appointment Item = Appointment.Bind(Service, new ItemId(CalendarItemId));
                    if (Item != null)
                        Item.Delete(DeleteMode.MoveToDeletedItems);
                    else
                        throw new Exception(string.Format("Error: Calendar Item with ID {0} not found in Exchange", CalendarItemId));
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = string.Format("Delete Exchange Calendar Item error. ID: {0}", CalendarItemId);
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
        }
    }
}
