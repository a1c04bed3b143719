/*
 * Exposes contact operations as flow steps: a paged search of the mailbox Contacts folder, name
 * resolution against the directory, and creating, updating and deleting personal contacts. Each
 * method gets an ExchangeService from Utilities.GetExchangeService and skips its work when that is
 * null, returning an empty array, null or nothing. Contacts move as ExchangeContact objects, and
 * update and delete bind by their Id. Only the first email slot, EmailAddress1, is read or
 * written. Failures are logged and rethrown wrapped in a message that names the search string or
 * Id.
 */
using TorveNor.Design.Flow;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Exchange
{
    [AutoRegisterMethodsOnClass(true, "Integration/Exchange Web Services")]
    public class ContactSteps
    {
        static TorveNor.Log log = new TorveNor.Log("Exchange Web Services");

        /// <summary>
        /// PageSize and Offset page through the matches; for example, PageSize 50 with Offset 100
        /// returns the third page of 50. SearchString is passed to FindItems as its query string.
        /// </summary>
        public static ExchangeContact[] SearchExchangeContacts(ExchangeServerDefinition ExchangeServer, string SearchString, int PageSize, int Offset)
        {
            List<ExchangeContact> ContactList = new List<ExchangeContact>();
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    FindItemsResults<Item> results = Service.FindItems(WellKnownFolderName.Contacts, SearchString, new ItemView(PageSize, Offset));
                    foreach (Item Item in results)
                    {
                        // The Contacts folder can hold other item types, such as distribution
                        // lists. Only Contact items are kept, so a page can return fewer than
                        // PageSize entries.
                        if (Item is Contact)
                            ContactList.Add(new ExchangeContact(Item as Contact));
                    }
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = string.Format("Search Exchange Contacts error.  SearchString: {0}.", SearchString);
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
            return ContactList.ToArray();
        }

        public static ExchangeContact[] SearchExchangeGlobalAddressList(ExchangeServerDefinition ExchangeServer, string SearchString, bool AlsoSearchContacts)
        {
            List<ExchangeContact> ContactList = new List<ExchangeContact>();
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    // Passing true asks the server to return contact details with each resolution.
                    // DirectoryThenContacts also searches the mailbox's own contacts after the
                    // directory, and only when AlsoSearchContacts is set.
                    NameResolutionCollection results = Service.ResolveName(SearchString, AlsoSearchContacts ? ResolveNameSearchLocation.DirectoryThenContacts : ResolveNameSearchLocation.DirectoryOnly, true);
                    foreach (NameResolution Item in results)
                    {
                        // Resolutions that carry no contact details are dropped, so the result can
                        // hold fewer entries than there were matches.
                        if (Item.Contact != null)
                            ContactList.Add(new ExchangeContact(Item.Contact));
                    }
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = string.Format("Search Exchange Global Address List error.  SearchString: {0}.", SearchString);
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
            return ContactList.ToArray();
        }

        public static string[] ResolveExchangeAddress(ExchangeServerDefinition ExchangeServer, string NameToResolve)
        {
            List<string> AddressList = new List<string>();
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    // Uses this overload's default search scope and keeps only each match's
                    // mailbox address. An ambiguous name can give several addresses; an unknown
                    // one gives an empty array.
                    NameResolutionCollection results = Service.ResolveName(NameToResolve);
                    foreach (NameResolution Item in results)
                    {
                        if (Item.Mailbox != null && !string.IsNullOrEmpty(Item.Mailbox.Address))
                            AddressList.Add(Item.Mailbox.Address);
                    }
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = string.Format("Search Exchange Contacts error.  NameToResolve: {0}.", NameToResolve);
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
            return AddressList.ToArray();
        }

        public static ExchangeContact CreateExchangeContact(ExchangeServerDefinition ExchangeServer, string DisplayName, string EmailAddress, string GivenName, string Surname)
        {
            ExchangeContact Contact = null;
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    Microsoft.Exchange.WebServices.Data.Contact SaveContact = new Microsoft.Exchange.WebServices.Data.Contact(Service);
                    SaveContact.DisplayName = DisplayName;
                    SaveContact.GivenName = GivenName;
                    SaveContact.Surname = Surname;
                    // EmailAddress1 is the only email slot set, so an ExchangeContact carries a
                    // single address each way.
                    SaveContact.EmailAddresses[EmailAddressKey.EmailAddress1] = new Microsoft.Exchange.WebServices.Data.EmailAddress(EmailAddress);
                    SaveContact.Save();
                    Contact = new ExchangeContact(SaveContact);

                }
            }
            catch (Exception e)
            {
                string ErrorMessage = "Create Exchange Contact error.";
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
            return Contact;
        }

        public static void UpdateExchangeContact(ExchangeServerDefinition ExchangeServer, ExchangeContact Contact)
        {
            // A null contact is a silent no-op, which also keeps Contact.Id readable in the catch
            // block below.
            if (Contact == null)
                return;
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    // Binding to the existing contact means only the four mapped fields change;
                    // its other properties on the server are left as they were.
                    Microsoft.Exchange.WebServices.Data.Contact SaveContact = Microsoft.Exchange.WebServices.Data.Contact.Bind(Service, new ItemId(Contact.Id));
                    if (SaveContact != null)
                    {
                        SaveContact.DisplayName = Contact.DisplayName;
                        SaveContact.GivenName = Contact.GivenName;
                        SaveContact.Surname = Contact.Surname;
                        // EmailAddress1 is overwritten every time, even when Contact.EmailAddress
                        // is null or empty.
                        SaveContact.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(Contact.EmailAddress);
                        SaveContact.Update(ConflictResolutionMode.AutoResolve);

                    }
                    else
                        throw new Exception(string.Format("Error: Contact with ID {0} not found in Exchange", Contact.Id));
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = string.Format("Update Exchange Contact error. ID: {0}", Contact.Id);
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
        }

        public static void DeleteExchangeContact(ExchangeServerDefinition ExchangeServer, string ContactId)
        {
            // A null or empty Id is a silent no-op.
            if (string.IsNullOrEmpty(ContactId))
                return;
            try
            {
                ExchangeService Service = Utilities.GetExchangeService(ExchangeServer);
                if (Service != null)
                {
                    Contact DeleteContact = Contact.Bind(Service, new ItemId(ContactId));
                    if (DeleteContact != null)
                        DeleteContact.Delete(DeleteMode.MoveToDeletedItems);
                    else
                        throw new Exception(string.Format("Error: Contact with ID {0} not found in Exchange", ContactId));
                }
            }
            catch (Exception e)
            {
                string ErrorMessage = string.Format("Delete Exchange Contact error. ID: {0}", ContactId);
                log.Error(e, ErrorMessage);
                throw new Exception(ErrorMessage, e);
            }
        }
    }
}
