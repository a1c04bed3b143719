/*
 * Lists and adds the addresses, phones, email addresses, instant messenger IDs and other contact
 * entries of one entity, identified by ReferenceID. Loading runs through InitializeContacts, which
 * fetches a ContactInfoOwner on a worker thread, copies its arrays into five private lists and
 * then, on the UI thread, binds each list to its ListBox in priority order. New entries arrive two
 * ways: the inline address form saves directly, while the advanced links open a property-editor
 * dialog whose close handler asks a service to create the entry from the stored editorId. Most
 * service calls move to a worker thread through SilverDispatcher.StartThread and come back to the
 * UI thread with SilverDispatcher.Send. Notification-bus listeners reload a single category when a
 * change message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.SL;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using TorveNor;
using TorveNor.Utilities.Messaging;
using System.ComponentModel;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// A way for users to manage the contact information on whatever they are attached to.   In the most basic sense, they can add a phone, address, etc. to the "contact".
    /// 1. ContactEditor does not have a database id - rather the entity the contacts are attached to becomes a "Contact"
    /// </summary>
    public partial class ContactEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with null metadata, so the default is null and a change triggers no reload;
        /// data is fetched only when a constructor that takes the id or an InitializeContactEditor
        /// overload calls InitializeContacts.
        /// </summary>
        public static readonly DependencyProperty ReferenceIDProperty =
            DependencyProperty.Register("ReferenceID", typeof(string), typeof(ContactEditor), null);


        /// <summary>
        /// Defaults to false, so a new editor is editable until this is set. The flag gates the
        /// context menus on list items and the show/hide logic for the add forms, and it is passed
        /// to the permitted-entries service calls.
        /// </summary>
        public static readonly DependencyProperty IsReadonlyProperty =
            DependencyProperty.Register("IsReadonly", typeof(bool), typeof(ContactEditor), null);

        
        public string ReferenceID
        {
            get { return (string)GetValue(ReferenceIDProperty); }
            set { SetValue(ReferenceIDProperty, value); }
        }

        public bool IsReadonly
        {
            get { return (bool)GetValue(IsReadonlyProperty); }
            // PropertyChanged is raised by hand because the property has no change callback; a
            // value set through SetValue directly, as a binding does, skips this wrapper and
            // raises nothing.
            set
            {
                SetValue(IsReadonlyProperty, value);
                OnPropertyChanged("IsReadonly");
            }
        }


        /// <summary>
        /// True once a details provider is supplied; it selects the combo-box address inputs and
        /// the provider's AddAddress over the plain text boxes and the address service.
        /// </summary>
        private bool isDetailedView;
        /// <summary>
        /// Id returned by RegisterEditor in ShowPropertyEditor and read by the dialog_closed
        /// handlers when they create the entry. Only one is held, so opening a second advanced
        /// dialog replaces the id the first one would use.
        /// </summary>
        private string editorId;
        /// <summary>
        /// Service singletons that ShowPropertyEditor uses to build the edit context and register
        /// the editor for it.
        /// </summary>
        private IFormEditService formEditService = FormEditService.Instance;
        private ContextProviderService contextProviderService = ContextProviderService.Instance;
        /// <summary>
        /// These ids are static and so shared by every ContactEditor: AddEventListener removes the
        /// listener stored under an id before adding a new one, which keeps at most one listener
        /// per event type across all instances, the one added by the most recently constructed
        /// editor.
        /// </summary>
        private static string addressListenerID;
        private static string phoneListenerID;
        private static string emailListenerID;
        private static string imListenerID;
        private static string otherContactListenerID;
        private static string autoAddListenerID;



        /// <summary>
        /// Set by InitializeContacts. Each add or reload path writes its list back onto the
        /// matching array here, so after a UI-thread update the owner mirrors the five lists.
        /// </summary>
        private ContactInfoOwner contactInfoOwner = null;
        /// <summary>
        /// InitializeContacts replaces these lists outright, while the Initialize*Details methods
        /// clear and refill them; the Refresh* methods bind array copies of them to the list boxes.
        /// </summary>
        private List<Address> addressesList = new List<Address>();
        private List<Phone> phoneDetailsList = new List<Phone>();
        private List<EmailAddress> emailDetailsList = new List<EmailAddress>();
        private List<InstantMessengerAddress> imDetailsList = new List<InstantMessengerAddress>();
        private List<OtherContact> otherContactsList = new List<OtherContact>();
        /// <summary>
        /// Portal setup read synchronously in InitializeControls; it may be null and each reader
        /// checks for that. AllowAutoAdd picks typed text over selected items for detailed address
        /// entry, and ShowContactOrder turns on the contact-order link.
        /// </summary>
        private BasicPortalSetupInfo settings;


        /// <summary>
        /// Each flag mirrors the visual state of one collapsible list so its toggle handler knows
        /// which state comes next; the Refresh* methods reset the flag whenever they change that
        /// state.
        /// </summary>
        private bool isPhoneListExpanded = false;
        private bool isEmailListExpanded = false;
        private bool isIMListExpanded = false;
        private bool isOtherContactListExpanded = false;

        private bool showCloseButton;
        private bool showContactOrderLink;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ContactEditor()
        {
            // The XAML must load before InitializeControls, which uses named elements such as
            // comboBoxSelectType and subscribes Loaded and Unloaded.
            InitializeComponent();
            InitializeControls();
        }
        /// <summary>
        /// Sets the id and starts loading at once; IsReadonly still has its default false here.
        /// </summary>
        public ContactEditor(string referenceId)
            : this()
        {
            ReferenceID = referenceId;
            InitializeContacts(ReferenceID, IsReadonly);
        }
        /// <summary>
        /// IsReadonly is set before loading starts, because InitializeContacts passes it to the
        /// service and reads it again when deciding which add forms to show.
        /// </summary>
        public ContactEditor(string referenceId, bool isReadonly)
            : this()
        {
            IsReadonly = isReadonly;
            ReferenceID = referenceId;
            InitializeContacts(ReferenceID, IsReadonly);
        }
        /// <summary>
        /// Chains through the single-id constructor, so the contact load is already running on a
        /// worker thread before the provider is set. The address lookup lists then load separately
        /// in InitializeAddressDetailLists, which needs the provider assigned first.
        /// </summary>
        public ContactEditor(string referenceID, IContactDetailsProvider contactDetailsProvider)
            : this(referenceID)
        {
            IsReadonly = false;
            IsDetailedView = true;
            ContactInfoDetailsProvider = contactDetailsProvider;
            SetIncrementalSearch();
            InitializeAddressDetailLists();
        }
        /// <summary>
        /// Unregistering on unload and registering on load ties the client event id to the bus only
        /// while the control is in the visual tree.
        /// </summary>
        private void ContactEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            ClientEventsHandler.UnRegister(CONTACT_INFO_CHANGED_EVENT_ID);
        }

        private void ContactEditor_Loaded(object sender, RoutedEventArgs e)
        {
            ClientEventsHandler.Register(CONTACT_INFO_CHANGED_EVENT_ID, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
        }


        /// <summary>
        /// The combo items are KeyValuePair&lt;string, OtherContactType&gt; entries from the
        /// dictionary built in InitializeContactDetailTypeComboBox, keyed by EntityName. Fixed key
        /// names pick the object to edit: Phone, Pager and Fax give a Phone, Email an EmailAddress,
        /// MSN, GoogleTalk and IMOther an InstantMessengerAddress, and any other key an
        /// OtherContact built from the pair's value. Each branch passes the close handler that
        /// saves that kind.
        /// </summary>
        private void hyperlinkContactDetailAdvancedDetails_Click(object sender, RoutedEventArgs e)
        {
            object selectedObj = comboBoxSelectType.SelectedItem;

            if (selectedObj != null)
            {
                var keyValue = (KeyValuePair<string, OtherContactType>)selectedObj;
                if (keyValue.Key == "Phone" || keyValue.Key == "Pager" || keyValue.Key == "Fax")
                {
                    PhoneType phoneType;
                    // A key matching no PhoneType name leaves phoneType at the enum default, and
                    // the TryParse result is not checked here; dialog_closed_Phone parses again
                    // and passes the outcome to the service.
                    Enum.TryParse(keyValue.Key, out phoneType);
                    Phone phone = GetPhoneObject(phoneType);
                    ShowPropertyEditor(phone, dialog_closed_Phone);
                }
                else if (keyValue.Key == "Email")
                {
                    EmailAddress email = GetEmailAddressObject();
                    ShowPropertyEditor(email, dialog_closed_Email);
                }
                else if (keyValue.Key == "MSN" || keyValue.Key == "GoogleTalk")
                {
                    InstantMessengerNetwork network;
                    Enum.TryParse<InstantMessengerNetwork>(keyValue.Key, out network);
                    InstantMessengerAddress im = GetInstantMessengerObject(network);
                    ShowPropertyEditor(im, dialog_closed_IM);
                }
                else if (keyValue.Key == "IMOther")
                {
                    InstantMessengerAddress im = GetInstantMessengerObject(InstantMessengerNetwork.Other);
                    ShowPropertyEditor(im, dialog_closed_IM);
                }
                else
                {
                    OtherContactType otherContactType = keyValue.Value;
                    OtherContact otherContact = GetOtherContactObject(otherContactType);
                    ShowPropertyEditor(otherContact, dialog_closed_OtherContact);
                }
            }
        }
        /// <summary>
        /// Builds the address from the form as it stands and edits it in the dialog;
        /// dialog_closed_Address then asks the address service to create the address from the
        /// editor context, not from this local object.
        /// </summary>
        private void hyperlinkAdressAdvancedDetails_Click(object sender, RoutedEventArgs e)
        {
            var address = GetAddressObject();
            ShowPropertyEditor(address, dialog_closed_Address);
        }

        //Callback Handler
        private void dialog_closed_Address(object sender, EventArgs e)
        {
            // Only an accepted dialog (DialogResult true) saves; cancelling leaves the form as
            // typed. ReferenceID is read here on the UI thread because a dependency property
            // belongs to the thread that created the control, and the worker lambda uses the
            // captured copy.
            var form = sender as SilverChildWindow;

            if (form.DialogResult.HasValue && form.DialogResult.Value)
            {
                string referenceID = ReferenceID;
                // The form is cleared before the save starts, not after the service returns.
                ClearAddressForm();
                // The service call runs on a worker thread and the list update is sent back to the
                // UI thread, since the list is bound to a control.
                SilverDispatcher.StartThread(() =>
                {
                    var address = SilverServices.AddressService.AddAddressFromEditorContext(SilverServices.Context, editorId, referenceID);
                    SilverDispatcher.Send(() =>
                    {
                        addressesList.Add(address);
                        contactInfoOwner.Addresses = addressesList.ToArray();
                        RefreshAddressesList();
                    });
                });
            }
            // Focus returns to the advanced link whether or not the dialog was accepted.
            hyperlinkAdressAdvancedDetails.Focus();
        }

        private void dialog_closed_Phone(object sender, EventArgs e)
        {
            var form = sender as SilverChildWindow;

            if (form.DialogResult.HasValue && form.DialogResult.Value)
            {
                // The selection must be read before ClearContactDetailForm, which sets
                // SelectedItem to null; unboxing a null item to the KeyValuePair struct would
                // throw.
                var keyValue = (KeyValuePair<string, OtherContactType>)comboBoxSelectType.SelectedItem;
                ClearContactDetailForm();
                gridPhoneDetails.Visibility = Visibility.Collapsed;

                PhoneType type;
                // A key that matches no PhoneType name yields false and the default enum value,
                // and the service receives both so it can tell a parsed type from that default.
                bool isValidPhoneType = Enum.TryParse(keyValue.Key, out type);
                string referenceID = ReferenceID;

                SilverDispatcher.StartThread(() =>
                 {
                     var phone = SilverServices.PhoneService.AddPhoneFromEditorContext(SilverServices.Context, editorId, referenceID, type, isValidPhoneType);
                     SilverDispatcher.Send(() =>
                     {
                         phoneDetailsList.Add(phone);
                         contactInfoOwner.Phones = phoneDetailsList.ToArray();
                         RefreshPhoneDetailsList();
                     });
                 });

            }
            comboBoxSelectType.Focus();
        }

        /// <summary>
        /// Same accept, clear, save and refresh sequence as phones; an email needs no type.
        /// </summary>
        private void dialog_closed_Email(object sender, EventArgs e)
        {
            var form = sender as SilverChildWindow;

            if (form.DialogResult.HasValue && form.DialogResult.Value)
            {
                string referenceID = ReferenceID;
                ClearContactDetailForm();
                SilverDispatcher.StartThread(() =>
                 {
                     var email = SilverServices.EmailAddressService.AddEmailAddressFromEditorContext(SilverServices.Context, editorId, referenceID);
                     SilverDispatcher.Send(() =>
                     {
                         emailDetailsList.Add(email);
                         contactInfoOwner.EmailAddresses = emailDetailsList.ToArray();
                         RefreshEmailDetailsList();
                     });
                 });
            }
            comboBoxSelectType.Focus();
        }

        /// <summary>
        /// gridAuxValue is collapsed because IMOther used it for the service name.
        /// </summary>
        private void dialog_closed_IM(object sender, EventArgs e)
        {
            var form = sender as SilverChildWindow;

            if (form.DialogResult.HasValue && form.DialogResult.Value)
            {
                string referenceID = ReferenceID;
                ClearContactDetailForm();
                gridAuxValue.Visibility = Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                {
                    var im = SilverServices.InstantMessengerService.AddInstantMessengerFromEditorContext(SilverServices.Context, editorId, referenceID);
                    SilverDispatcher.Send(() =>
                    {
                        imDetailsList.Add(im);
                        contactInfoOwner.InstantMessengerAddresses = imDetailsList.ToArray();
                        RefreshIMDetailsList();
                    });
                });
            }
            comboBoxSelectType.Focus();
        }

        /// <summary>
        /// Same sequence for other contacts; gridAuxValue is collapsed because Link, Blog and
        /// Website used it for the URL.
        /// </summary>
        private void dialog_closed_OtherContact(object sender, EventArgs e)
        {
            var form = sender as SilverChildWindow;

            if (form.DialogResult.HasValue && form.DialogResult.Value)
            {
                string referenceID = ReferenceID;
                ClearContactDetailForm();
                gridAuxValue.Visibility = Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                {
                    var otherContact = SilverServices.OtherContactService.AddOtherContactFromEditorContext(SilverServices.Context, editorId, referenceID);
                    SilverDispatcher.Send(() =>
                    {
                        otherContactsList.Add(otherContact);
                        contactInfoOwner.OtherContacts = otherContactsList.ToArray();
                        RefreshOtherContactsList();
                    });
                });
            }
            comboBoxSelectType.Focus();
        }

        /// <summary>
        /// A click opens an actions menu only while the editor is editable and the element is bound
        /// to an Address. The entity type name is the runtime type's full name, and address menus
        /// open to the right while the other list handlers open theirs to the left.
        /// </summary>
        private void addressListItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsReadonly)
            {
                FrameworkElement frameworkElement = sender as FrameworkElement;

                if (frameworkElement != null)
                {
                    var address = frameworkElement.DataContext as Address;
                    if (address != null) BuildActionsAndShowContextMenu(frameworkElement, address.GetType().FullName, address.AddressId, true);
                }
            }
        }

        /// <summary>
        /// Phone, email, IM and other-contact items follow the same check, each passing its own id
        /// property.
        /// </summary>
        private void phoneListItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsReadonly)
            {
                FrameworkElement frameworkElement = sender as FrameworkElement;

                if (frameworkElement != null)
                {
                    var phone = frameworkElement.DataContext as Phone;
                    if (phone != null) BuildActionsAndShowContextMenu(frameworkElement, phone.GetType().FullName, phone.PhoneId);
                }
            }
        }

        private void emailListItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsReadonly)
            {
                FrameworkElement frameworkElement = sender as FrameworkElement;

                if (frameworkElement != null)
                {
                    var email = frameworkElement.DataContext as EmailAddress;
                    if (email != null) BuildActionsAndShowContextMenu(frameworkElement, email.GetType().FullName, email.EmailId);
                }
            }
        }

        private void imListItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsReadonly)
            {
                FrameworkElement frameworkElement = sender as FrameworkElement;

                if (frameworkElement != null)
                {
                    var im = frameworkElement.DataContext as InstantMessengerAddress;
                    if (im != null) BuildActionsAndShowContextMenu(frameworkElement, im.GetType().FullName, im.InstantMessengerId);
                }
            }
        }

        private void othersListItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsReadonly)
            {
                FrameworkElement frameworkElement = sender as FrameworkElement;

                if (frameworkElement != null)
                {
                    var otherContact = frameworkElement.DataContext as OtherContact;
                    if (otherContact != null) BuildActionsAndShowContextMenu(frameworkElement, otherContact.GetType().FullName, otherContact.OtherContactId);
                }
            }
        }

        /// <summary>
        /// Toggles the contact-detail form and swaps the link's translation key so it reads Add New
        /// while the form is hidden and Hide Form while it is shown.
        /// </summary>
        private void hyperlinkContactDetailsForm_Click(object sender, RoutedEventArgs e)
        {
            if (gridContactDetailsForm.Visibility == Visibility.Visible)
            {
                gridContactDetailsForm.Visibility = Visibility.Collapsed;
                TranslationHelper.SetTranslationKey(hyperlinkContactDetailsForm, "Add New");
            }
            else
            {
                gridContactDetailsForm.Visibility = Visibility.Visible;
                TranslationHelper.SetTranslationKey(hyperlinkContactDetailsForm, "Hide Form");
            }
        }

        /// <summary>
        /// Same toggle for the address form.
        /// </summary>
        private void hyperlinkAddressesForm_Click(object sender, RoutedEventArgs e)
        {
            if (gridAddressesForm.Visibility == Visibility.Visible)
            {
                gridAddressesForm.Visibility = Visibility.Collapsed;
                TranslationHelper.SetTranslationKey(hyperlinkAddressesForm, "Add New");
            }
            else
            {
                gridAddressesForm.Visibility = Visibility.Visible;
                TranslationHelper.SetTranslationKey(hyperlinkAddressesForm, "Hide Form");
            }
        }

        /// <summary>
        /// With no selection the value box stays visible but disabled and the hint asks for a type.
        /// With a selection both value boxes and the extra fields are reset first, then the key
        /// sets the layout: Phone shows the phone extras, Pager and Fax keep one number box,
        /// IMOther adds a service-name box, Link, Blog and Website hide the value box and use only
        /// the URL box, and any other key keeps one ID box.
        /// </summary>
        private void comboBoxSelectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxSelectType.SelectedItem == null)
            {
                txtHintSelectType.Visibility = Visibility.Visible;
                hyperlinkContactDetailAdvancedDetails.Visibility = Visibility.Collapsed;
                txtBoxContactDetailValue.IsEnabled = false;
                txtBoxContactDetailValue.Visibility = Visibility.Visible;
            }
            else
            {
                txtHintSelectType.Visibility = Visibility.Collapsed;
                hyperlinkContactDetailAdvancedDetails.Visibility = Visibility.Visible;
                txtBoxContactDetailValue.IsEnabled = true;

                if (!String.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                    txtBoxContactDetailValue.Text = string.Empty;
                if (!string.IsNullOrEmpty(txtBoxAuxValue.Text))
                    txtBoxAuxValue.Text = string.Empty;

                // Also clears the check boxes and extension, so values typed for one type never
                // carry over to the next.
                ClearContactDetailValues();

                KeyValuePair<string, OtherContactType> keyValue = (KeyValuePair<string, OtherContactType>)comboBoxSelectType.SelectedItem;

                txtHintContactDetailValue.Visibility = Visibility.Visible;
                txtBoxContactDetailValue.Visibility = Visibility.Visible;
                gridPhoneDetails.Visibility = Visibility.Collapsed;
                gridAuxValue.Visibility = Visibility.Collapsed;
                // Clearing the key first means an empty key ends with no hint caption, while every
                // non-empty key gets one below.
                TranslationHelper.SetTranslationKey(txtHintContactDetailValue, String.Empty);

                if (!String.IsNullOrEmpty(keyValue.Key))
                {
                    if (keyValue.Key == "Phone")
                    {
                        gridPhoneDetails.Visibility = Visibility.Visible;
                        TranslationHelper.SetTranslationKey(txtHintContactDetailValue, "Number");
                    }
                    else if (keyValue.Key == "Pager" || keyValue.Key == "Fax")
                        TranslationHelper.SetTranslationKey(txtHintContactDetailValue, "Number");
                    else if (keyValue.Key == "Email")
                        TranslationHelper.SetTranslationKey(txtHintContactDetailValue, "Email Address");
                    else if (keyValue.Key == "MSN" || keyValue.Key == "GoogleTalk")
                        TranslationHelper.SetTranslationKey(txtHintContactDetailValue, "ID");
                    else if (keyValue.Key == "IMOther")
                    {
                        // The hint text is set directly here instead of through a translation key;
                        // the second box takes the service name.
                        txtHintContactDetailValue.Text = "ID";
                        gridAuxValue.Visibility = Visibility.Visible;
                        TranslationHelper.SetTranslationKey(txtHintAuxValue, "Service Name");
                    }
                    else if (keyValue.Key == "Link" || keyValue.Key == "Blog" || keyValue.Key == "Website")
                    {
                        // These types have a single field, so the main box is hidden and
                        // btnAddNewContactDetail is enabled from txtBoxAuxValue_TextChanged
                        // instead of txtBoxContactDetailValue_TextChanged.
                        txtHintContactDetailValue.Visibility = Visibility.Collapsed;
                        txtBoxContactDetailValue.Visibility = Visibility.Collapsed;
                        gridAuxValue.Visibility = Visibility.Visible;
                        TranslationHelper.SetTranslationKey(txtHintAuxValue, "URL");
                    }
                    else
                    {
                        TranslationHelper.SetTranslationKey(txtHintContactDetailValue, "ID");
                    }
                }
            }
        }

        /// <summary>
        /// Every address text box handler re-evaluates the add button and shows its placeholder
        /// hint only while the box is empty.
        /// </summary>
        private void txtBoxCountry_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();
            if (!string.IsNullOrEmpty(txtBoxCountry.Text))
                txtHintCountry.Visibility = Visibility.Collapsed;
            else
                txtHintCountry.Visibility = Visibility.Visible;
        }

        private void txtBoxCounty_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();
            if (!string.IsNullOrEmpty(txtBoxCounty.Text))
                txtHintCounty.Visibility = Visibility.Collapsed;
            else
                txtHintCounty.Visibility = Visibility.Visible;
        }

        private void txtBoxZip_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();
            if (!string.IsNullOrEmpty(txtBoxZip.Text))
                txtHintZip.Visibility = Visibility.Collapsed;
            else
                txtHintZip.Visibility = Visibility.Visible;
        }

        private void txtBoxState_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();
            if (!string.IsNullOrEmpty(txtBoxState.Text))
                txtHintState.Visibility = Visibility.Collapsed;
            else
                txtHintState.Visibility = Visibility.Visible;
        }

        private void txtBoxCity_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();
            if (!string.IsNullOrEmpty(txtBoxCity.Text))
                txtHintCity.Visibility = Visibility.Collapsed;
            else
                txtHintCity.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The add button follows only the main value box; the URL-only types are handled in
        /// txtBoxAuxValue_TextChanged.
        /// </summary>
        private void txtBoxContactDetailValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddContactDetailBtnStatus();
            if (!string.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                txtHintContactDetailValue.Visibility = Visibility.Collapsed;
            else
                txtHintContactDetailValue.Visibility = Visibility.Visible;
        }

        private void txtBoxAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();
            if (!string.IsNullOrEmpty(txtBoxAddress.Text))
                txtHintAddress.Visibility = Visibility.Collapsed;
            else
                txtHintAddress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// An empty URL box disables the button only if the main box is empty too, so clearing the
        /// IMOther service name keeps an entered ID addable. The selection cast runs only for
        /// non-empty text; ClearContactDetailForm nulls the selection before
        /// ClearContactDetailValues empties this box, so that path takes the empty branch.
        /// </summary>
        private void txtBoxAuxValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (String.IsNullOrEmpty(tb.Text))
            {
                txtHintAuxValue.Visibility = Visibility.Visible;
                if (String.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                    btnAddNewContactDetail.IsEnabled = false;
            }
            else
            {
                txtHintAuxValue.Visibility = Visibility.Collapsed;
                KeyValuePair<string, OtherContactType> keyValue = (KeyValuePair<string, OtherContactType>)comboBoxSelectType.SelectedItem;
                if (keyValue.Key == "Link" || keyValue.Key == "Blog" || keyValue.Key == "Website")
                {
                    btnAddNewContactDetail.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Validation asks only that one of the first two address lines has non-whitespace text,
        /// e.g. a first line of spaces passes when the second line has text. The save runs on a
        /// worker thread; on success the UI thread adds the same object to the list, writes the
        /// list to the owner, rebinds and clears the form, and any exception shows an error popup
        /// with nothing added.
        /// </summary>
        private void btnAddNewAddress_Click(object sender, RoutedEventArgs e)
        {
            string referenceID = ReferenceID;
            var address = GetAddressObject();
            if ((String.IsNullOrWhiteSpace(address.AddressLine1)) && (String.IsNullOrWhiteSpace(address.AddressLine2)))
            {
                SilverErrorPopup.ShowException("Validation", "Required fields are missing", new BusinessRuleException("Address is required"));
            }
            else
            {
                SilverDispatcher.StartThread(() =>
                 {
                     try
                     {
                         // IsDetailedView is backed by a plain field, so unlike ReferenceID it can
                         // be read on the worker thread.
                         if (IsDetailedView)
                         {
                             ContactInfoDetailsProvider.AddAddress(address, referenceID);
                         }
                         else
                         {
                             SilverServices.AddressService.AddAddress(SilverServices.Context, address, referenceID);
                         }
                         SilverDispatcher.Send(() =>
                            {
                                addressesList.Add(address);
                                contactInfoOwner.Addresses = addressesList.ToArray();
                                RefreshAddressesList();
                                ClearAddressForm();
                            });
                     }
                     catch (Exception exception)
                     {
                         SilverErrorPopup.ShowException("Error", "Error while saving the Address", exception);
                     }
                 });
            }
        }

        /// <summary>
        /// Each change handler ignores a null message and reloads only its own category. Listeners
        /// are added with MessageThreadOption.UIThread, which the reload needs because it reads the
        /// ReferenceID and IsReadonly dependency properties.
        /// </summary>
        private void OnAddressChangedEvent(AddressChangedEvent addressChangedEvent)
        {
            if (addressChangedEvent == null)
                return;
            InitializeAddressDetails();
        }

        private void OnPhoneChangedEvent(PhoneChangedEvent phoneChangedEvent)
        {
            if (phoneChangedEvent == null)
                return;
            InitializePhoneDetails();
        }

        private void OnEmailChangedEvent(EmailAddressChangedEvent emailAddressChangedEvent)
        {
            if (emailAddressChangedEvent == null)
                return;
            InitializeEmailDetails();
        }

        private void OnIMChangedEvent(InstantMessengerChangedEvent instantMessengerChangedEvent)
        {
            if (instantMessengerChangedEvent == null)
                return;
            InitializeIMDetails();
        }

        private void OnOtherContactChangedEvent(OtherContactChangedEvent otherContactChangedEvent)
        {
            if (otherContactChangedEvent == null)
                return;
            InitializeOtherContacts();
        }

        /// <summary>
        /// Needs a provider, so nothing happens in simple view. The provider's cache is refreshed
        /// before the lookup lists are read from it again.
        /// </summary>
        private void OnContactDetailAutoAdded(ContactDetailAutoAddedEvent contactDetailAdded)
        {
            if (contactDetailAdded != null && ContactInfoDetailsProvider != null)
            {
                ContactInfoDetailsProvider.RefreshAddressListsCache();
                InitializeAddressDetailLists();
            }
        }

        /// <summary>
        /// City ends the cascade, so a selection only updates the hint and the add button.
        /// </summary>
        private void cbCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var item = cb.SelectedItem as string;
            txtCbHintCity.Visibility = !string.IsNullOrEmpty(item) ? Visibility.Collapsed : Visibility.Visible;
            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// A selected state loads its counties on a worker thread and applies them only if no
        /// county is selected by then, so a county chosen meanwhile or set from defaults keeps the
        /// current list. Clearing the state restores the full county list from the provider at once
        /// on the UI thread. Country drives states and county drives cities the same way.
        /// </summary>
        private void cbState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var selectedState = cb.SelectedItem as string;
            if (!string.IsNullOrEmpty(selectedState))
            {
                txtCbHintState.Visibility = Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                {
                    var counties = ContactInfoDetailsProvider.GetCountiesByState(selectedState);
                    SilverDispatcher.Send(() =>
                    {
                        //sets counties if not already selected 
                        string selectedCounty = (string)cbCounty.SelectedItem;
                        if (string.IsNullOrEmpty(selectedCounty))
                        {
                            cbCounty.ItemsSource = counties;
                        }
                    });
                });
            }
            else
            {
                cbCounty.ItemsSource = ContactInfoDetailsProvider.GetCounties();
                txtCbHintState.Visibility = Visibility.Visible;
            }
            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// One level up: choosing a country while no state is selected narrows cbState to that
        /// country's states.
        /// </summary>
        private void cbCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var selectedCountry = cb.SelectedItem as string;
            if (!string.IsNullOrEmpty(selectedCountry))
            {
                txtCbHintCountry.Visibility = Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                {
                    var states = ContactInfoDetailsProvider.GetStatesByCountry(selectedCountry);
                    SilverDispatcher.Send(() =>
                    {
                        //sets states if not already selected
                        string selectedState = (string)cbState.SelectedItem;
                        if (string.IsNullOrEmpty(selectedState))
                        {
                            cbState.ItemsSource = states;
                        }
                    });
                });
            }
            else
            {
                cbState.ItemsSource = ContactInfoDetailsProvider.GetStates();
                txtCbHintCountry.Visibility = Visibility.Visible;
            }
            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// A selected county narrows cbCity to its cities when no city is selected yet.
        /// </summary>
        private void cbCounty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var selectedCounty = cb.SelectedItem as string;
            if (!string.IsNullOrEmpty(selectedCounty))
            {
                txtCbHintCounty.Visibility = Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                {
                    var cities = ContactInfoDetailsProvider.GetCitiesByCounty(selectedCounty);
                    SilverDispatcher.Send(() =>
                    {
                        string selectedCity = (string)cbCity.SelectedItem;
                        if (string.IsNullOrEmpty(selectedCity))
                        {
                            cbCity.ItemsSource = cities;
                        }
                    });
                });
            }
            else
            {
                cbCity.ItemsSource = ContactInfoDetailsProvider.GetCities();
                txtCbHintCounty.Visibility = Visibility.Visible;
            }
            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// The KeyUp handlers read typed text with GetText, which may hold a value not in the list;
        /// the hint hides as soon as any text is present.
        /// </summary>
        private void cbCity_KeyUp(object sender, KeyEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var text = cb.GetText();
            txtCbHintCity.Visibility = string.IsNullOrEmpty(text) ? Visibility.Visible : Visibility.Collapsed;
            SetAddAddressBtnStatus();
        }

        private void cbState_KeyUp(object sender, KeyEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var text = cb.GetText();
            txtCbHintState.Visibility = string.IsNullOrEmpty(text) ? Visibility.Visible : Visibility.Collapsed;
            SetAddAddressBtnStatus();
        }

        private void cbCounty_KeyUp(object sender, KeyEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var text = cb.GetText();
            txtCbHintCounty.Visibility = string.IsNullOrEmpty(text) ? Visibility.Visible : Visibility.Collapsed;
            SetAddAddressBtnStatus();
        }

        private void cbCountry_KeyUp(object sender, KeyEventArgs e)
        {
            var cb = (NorbeTix.UI.Controls.SilverComboBox)sender;
            var text = cb.GetText();
            txtCbHintCountry.Visibility = string.IsNullOrEmpty(text) ? Visibility.Visible : Visibility.Collapsed;
            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// The detailed-view zip box has its own hint but feeds the same add-button check as the
        /// simple-view fields.
        /// </summary>
        private void txtBoxZipDetailedView_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            txtDetailModeHintZip.Visibility = string.IsNullOrEmpty(tb.Text) ? Visibility.Visible : Visibility.Collapsed;
            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// Only raises OnCloseClicked to the host; the control does not hide itself.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (OnCloseClicked != null)
                OnCloseClicked(this, e);
        }

        /// <summary>
        /// The lookup and execution happen in ExecuteSetPreferenceOrderAction, which moves itself
        /// to a worker thread.
        /// </summary>
        private void hlbtnSetContactOrder_Click(object sender, RoutedEventArgs e)
        {
            ExecuteSetPreferenceOrderAction(ReferenceID);

        }

        /// <summary>
        /// Flips between the collapsed and expanded visual states with transitions, keeping the
        /// flag in step; the email, IM and other-contact togglers do the same for their lists.
        /// </summary>
        private void ExpandTogglerPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isPhoneListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedPhone", true);
                isPhoneListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedPhone", true);
                isPhoneListExpanded = true;
            }
        }
        private void ExpandTogglerEmail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isEmailListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedEmail", true);
                isEmailListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedEmail", true);
                isEmailListExpanded = true;
            }
        }

        private void ExpandTogglerIM_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isIMListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedIM", true);
                isIMListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedIM", true);
                isIMListExpanded = true;
            }
        }

        private void ExpandTogglerOtherContact_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isOtherContactListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedOtherContact", true);
                isOtherContactListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedOtherContact", true);
                isOtherContactListExpanded = true;
            }
        }




        #region Public Methods
        /// <summary>
        /// Uses a DefaultContactDetailsProvider, so the editor ends up in detailed view and
        /// editable.
        /// </summary>
        public void InitializeWithDefaultProvider(string referenceID)
        {
            InitializeContactEditor(referenceID, new DefaultContactDetailsProvider());
        }
        /// <summary>
        /// Order matters: the provider is set before InitializeAddressDetailLists, which returns
        /// early without one, and loading contacts comes last with IsReadonly forced to false.
        /// </summary>
        public void InitializeContactEditor(string referenceID, IContactDetailsProvider contactDetailsProvider)
        {
            IsDetailedView = true;
            ContactInfoDetailsProvider = contactDetailsProvider;
            SetIncrementalSearch();
            InitializeAddressDetailLists();
            InitializeContactEditor(referenceID, false);
        }

        /// <summary>
        /// This methods initializes the contact editor for a given entity (defined by the reference id)
        /// </summary>
        /// <param name="referenceID">The Entity Id to bring the contact information editor for</param>
        public void InitializeContactEditor(string referenceID, bool isReadonly)
        {
            // Both properties are stored so later reloads and add handlers read them, then the
            // load starts.
            ReferenceID = referenceID;
            IsReadonly = isReadonly;
            InitializeContacts(referenceID, isReadonly);
        }

        /// <summary>
        /// Short version of the InitializeContactEditor function. It takes one argument as the Entity Id
        /// </summary>        
        public void InitializeContactEditor(string referenceID)
        {
            // Keeps the current IsReadonly value.
            InitializeContactEditor(referenceID, IsReadonly);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs from the default constructor, which every overload chains to. settings is read
        /// before SetModelData, which depends on it, and the type list and bus listeners are set up
        /// before any contact id is known.
        /// </summary>
        private void InitializeControls()
        {
            settings = LocalServicesHelper.PortalSettingsService.GetBasicPortalSetupInfo();
            Loaded += ContactEditor_Loaded;
            Unloaded += ContactEditor_Unloaded;

            InitializeContactDetailTypeComboBox();
            AddEventListeners();
            SetModelData();
        }

        /// <summary>
        /// One handler per change message, all on the shared contact-info bus.
        /// </summary>
        private void AddEventListeners()
        {
            addressListenerID = this.AddEventListener<AddressChangedEvent>(addressListenerID, OnAddressChangedEvent, ContactEditor.CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            phoneListenerID = this.AddEventListener<PhoneChangedEvent>(phoneListenerID, OnPhoneChangedEvent, ContactEditor.CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            emailListenerID = this.AddEventListener<EmailAddressChangedEvent>(emailListenerID, OnEmailChangedEvent, ContactEditor.CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            imListenerID = this.AddEventListener<InstantMessengerChangedEvent>(imListenerID, OnIMChangedEvent, ContactEditor.CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            otherContactListenerID = this.AddEventListener<OtherContactChangedEvent>(otherContactListenerID, OnOtherContactChangedEvent, ContactEditor.CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            autoAddListenerID = this.AddEventListener<ContactDetailAutoAddedEvent>(autoAddListenerID, OnContactDetailAutoAdded, ContactEditor.CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
        }

        /// <summary>
        /// Removes the listener stored under listenerID, if any, then adds callBack with delivery
        /// on the UI thread and returns the new id for the caller to store. E.g. a second editor
        /// passes the id the first editor stored, so that listener is removed before the new one is
        /// added.
        /// </summary>
        private string AddEventListener<T>(string listenerID, Action<T> callBack, string bus)
        {
            if (!string.IsNullOrEmpty(listenerID))
            {
                NotificationBusRepository.GetBus(bus).RemoveListener<T>(listenerID);
                listenerID = null;
            }
            listenerID = NotificationBusRepository.GetBus(bus).AddListener<T>(callBack, MessageThreadOption.UIThread);
            return listenerID;
        }

        /// <summary>
        /// Reload pattern shared by the four Initialize*Details methods: clear the list on the UI
        /// thread, capture ReferenceID and IsReadonly, fetch the permitted entries on a worker
        /// thread into the same list, then on the UI thread write it to the owner and rebind.
        /// </summary>
        private void InitializeAddressDetails()
        {
            addressesList.Clear();
            string referenceID = ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                addressesList.AddRange(SilverServices.AddressService.GetPermittedAddressesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.Addresses = addressesList.ToArray();
                    RefreshAddressesList();
                });
            });
        }

        private void InitializePhoneDetails()
        {
            phoneDetailsList.Clear();
            string referenceID = ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                phoneDetailsList.AddRange(SilverServices.PhoneService.GetPermittedPhonesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.Phones = phoneDetailsList.ToArray();
                    RefreshPhoneDetailsList();
                });
            });
        }

        /// <summary>
        /// ItemsSource is nulled first so the list box drops its old items even when no new source
        /// follows. A non-empty list expands the section and binds in priority order; an empty one
        /// collapses it.
        /// </summary>
        private void RefreshPhoneDetailsList()
        {
            listBoxPhoneDetailItems.ItemsSource = null;
            if (phoneDetailsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedPhone", true);
                isPhoneListExpanded = true;
                listBoxPhoneDetailItems.ItemsSource = GetContactsOrderedByPriority(phoneDetailsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedPhone", true);
                isPhoneListExpanded = false;
            }
        }

        /// <summary>
        /// Same reload pattern for email addresses.
        /// </summary>
        private void InitializeEmailDetails()
        {
            emailDetailsList.Clear();
            string referenceID = ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                emailDetailsList.AddRange(SilverServices.EmailAddressService.GetPermittedEmailAddressesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.EmailAddresses = emailDetailsList.ToArray();
                    RefreshEmailDetailsList();
                });
            });
        }

        private void RefreshEmailDetailsList()
        {
            listBoxEmailDetailItems.ItemsSource = null;
            if (emailDetailsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedEmail", true);
                isEmailListExpanded = true;
                listBoxEmailDetailItems.ItemsSource = GetContactsOrderedByPriority(emailDetailsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedEmail", true);
                isEmailListExpanded = false;
            }

        }

        /// <summary>
        /// Same reload pattern for instant messenger addresses.
        /// </summary>
        private void InitializeIMDetails()
        {
            imDetailsList.Clear();
            string referenceID = ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                imDetailsList.AddRange(SilverServices.InstantMessengerService.GetPermittedInstantMessengerAddressesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.InstantMessengerAddresses = imDetailsList.ToArray();
                    RefreshIMDetailsList();
                });
            });
        }

        private void RefreshIMDetailsList()
        {
            listBoxIMDetailItems.ItemsSource = null;
            if (imDetailsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedIM", true);
                isIMListExpanded = true;
                listBoxIMDetailItems.ItemsSource = GetContactsOrderedByPriority(imDetailsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedIM", true);
                isIMListExpanded = false;
            }

        }

        /// <summary>
        /// Same reload pattern for other contacts.
        /// </summary>
        private void InitializeOtherContacts()
        {
            otherContactsList.Clear();
            string referenceID = ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                otherContactsList.AddRange(SilverServices.OtherContactService.GetPermittedOtherContactsForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.OtherContacts = otherContactsList.ToArray();
                    RefreshOtherContactsList();
                });
            });
        }

        private void RefreshOtherContactsList()
        {
            listBoxOtherContactItems.ItemsSource = null;
            if (otherContactsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedOtherContact", true);
                isOtherContactListExpanded = true;
                listBoxOtherContactItems.ItemsSource = GetContactsOrderedByPriority(otherContactsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedOtherContact", true);
                isOtherContactListExpanded = false;
            }
        }

        /// <summary>
        /// On the UI thread it re-invokes itself on a worker thread with the same arguments; on the
        /// worker it fetches the owner, replaces the five lists and queues the UI update. A null
        /// owner stops here, leaving the lists, the bound items and contactInfoOwner unchanged.
        /// </summary>
        private void InitializeContacts(string referenceID, bool isReadonlyMode)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string, bool>(InitializeContacts, referenceID, isReadonlyMode);
            }
            else
            {
                contactInfoOwner = SilverServices.ContactInfoService.GetSecuredContactInfoForOwner(SilverServices.Context, referenceID, isReadonlyMode);
                if (contactInfoOwner != null)
                {
                    // The List constructor copies the arrays, so adding to a list does not change
                    // the owner's array; each add path writes ToArray back to the owner itself.
                    addressesList = new List<Address>(contactInfoOwner.Addresses);
                    phoneDetailsList = new List<Phone>(contactInfoOwner.Phones);
                    emailDetailsList = new List<EmailAddress>(contactInfoOwner.EmailAddresses);
                    imDetailsList = new List<InstantMessengerAddress>(contactInfoOwner.InstantMessengerAddresses);
                    otherContactsList = new List<OtherContact>(contactInfoOwner.OtherContacts);
                    SilverDispatcher.Send(() =>
                    {
                        RefreshAddressesList();
                        RefreshPhoneDetailsList();
                        RefreshEmailDetailsList();
                        RefreshIMDetailsList();
                        RefreshOtherContactsList();

                        // In edit mode each add form opens when its section is empty and closes
                        // when it has entries, e.g. an owner with two phones and no addresses
                        // shows the address form and hides the contact-detail form. Here the link
                        // caption is set through Content directly.
                        if (!IsReadonly)
                        {                           
                            if (addressesList.Count > 0)
                            {
                                if (gridAddressesForm.Visibility == Visibility.Visible)
                                {
                                    gridAddressesForm.Visibility = Visibility.Collapsed;
                                    hyperlinkAddressesForm.Content = "Add New";
                                }
                            }
                            else
                            {
                                if (gridAddressesForm.Visibility == Visibility.Collapsed)
                                {
                                    gridAddressesForm.Visibility = Visibility.Visible;
                                    hyperlinkAddressesForm.Content = "Hide Form";
                                }
                            }

                            if (phoneDetailsList.Count > 0 || emailDetailsList.Count > 0 || imDetailsList.Count > 0 || otherContactsList.Count > 0)
                            {
                                if (gridContactDetailsForm.Visibility == Visibility.Visible)
                                {
                                    gridContactDetailsForm.Visibility = Visibility.Collapsed;
                                    hyperlinkContactDetailsForm.Content = "Add New";
                                }
                            }
                            else
                            {
                                if (gridContactDetailsForm.Visibility == Visibility.Collapsed)
                                {
                                    gridContactDetailsForm.Visibility = Visibility.Visible;
                                    hyperlinkContactDetailsForm.Content = "Hide Form";
                                }
                            }
                        }
                    });
                }
            }

        }


        /// <summary>
        /// Addresses have no expand toggle, so the list is only rebound.
        /// </summary>
        private void RefreshAddressesList()
        {
            listBoxAddresses.ItemsSource = null;
            listBoxAddresses.ItemsSource = GetContactsOrderedByPriority(addressesList.ToArray());
        }

        /// <summary>
        /// Loads all other-contact types on a worker thread and keys them by EntityName in name
        /// order; Dictionary.Add throws on a repeated EntityName. The combo binds to the
        /// dictionary, so its items are the KeyValuePair entries the selection handlers cast to.
        /// </summary>
        private void InitializeContactDetailTypeComboBox()
        {
            var contactDetailTypes = new Dictionary<string, OtherContactType>();
            SilverDispatcher.StartThread(() =>
            {
                var otherContactTypes = SilverServices.OtherContactTypeService.GetAll(SilverServices.Context);
                if (otherContactTypes.Length > 0)
                {
                    foreach (OtherContactType type in otherContactTypes.OrderBy(ct => ct.EntityName))
                    {
                        contactDetailTypes.Add(type.EntityName, type);
                    }
                }
                SilverDispatcher.Send(() =>
                {
                    comboBoxSelectType.ItemsSource = contactDetailTypes;
                });
            });
        }

        /// <summary>
        /// Enabled only when the address box has text and at least one place field, simple or
        /// detailed, has text. E.g. address "1 Main St" with only a zip enables it; an address
        /// alone, or a city with no address, does not.
        /// </summary>
        private void SetAddAddressBtnStatus()
        {
            if (!string.IsNullOrEmpty(txtBoxAddress.Text)
                && (!string.IsNullOrEmpty(txtBoxCity.Text)
                || !string.IsNullOrEmpty(txtBoxState.Text)
                || !string.IsNullOrEmpty(txtBoxZip.Text)
                || !string.IsNullOrEmpty(txtBoxCounty.Text)
                || !string.IsNullOrEmpty(txtBoxCountry.Text)
                || !string.IsNullOrEmpty(cbCountry.GetText())
                || !string.IsNullOrEmpty(cbState.GetText())
                || !string.IsNullOrEmpty(cbCity.GetText())
                || !string.IsNullOrEmpty(cbCounty.GetText())
                || !string.IsNullOrEmpty(txtBoxZipDetailMode.Text)))
                btnAddNewAddress.IsEnabled = true;
            else
                btnAddNewAddress.IsEnabled = false;
        }

        /// <summary>
        /// The contact-detail button tracks only the main value box.
        /// </summary>
        private void SetAddContactDetailBtnStatus()
        {
            if (!string.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                btnAddNewContactDetail.IsEnabled = true;
            else
                btnAddNewContactDetail.IsEnabled = false;
        }

        /// <summary>
        /// Resets both the simple and the detailed inputs, since either may hold values; the combos
        /// need SelectedItem nulled and ClearText for free text. Text-box hints come back through
        /// their TextChanged handlers, while the combo hints are set visible here.
        /// </summary>
        private void ClearAddressForm()
        {
            txtBoxAddress.Text = txtBoxCity.Text = txtBoxState.Text = txtBoxZip.Text = txtBoxCounty.Text = txtBoxCountry.Text = txtBoxZipDetailMode.Text = string.Empty;
            cbCountry.SelectedItem = cbState.SelectedItem = cbCity.SelectedItem = cbCounty.SelectedItem = null;
            cbCountry.ClearText();
            cbState.ClearText();
            cbCity.ClearText();
            cbCounty.ClearText();
            txtCbHintCity.Visibility = txtCbHintCounty.Visibility = txtCbHintCountry.Visibility = txtCbHintState.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Nulling the selection runs comboBoxSelectType_SelectionChanged, which restores the
        /// no-type layout before the values are cleared.
        /// </summary>
        private void ClearContactDetailForm()
        {
            comboBoxSelectType.SelectedItem = null;
            txtHintSelectType.Visibility = Visibility.Visible;
            ClearContactDetailValues();
        }

        private void ClearContactDetailValues()
        {
            txtBoxContactDetailValue.Text = String.Empty;
            txtHintContactDetailValue.Text = String.Empty;
            chkBoxSMSCapable.IsChecked = false;
            chkBoxHasExt.IsChecked = false;
            txtBoxExtension.Text = String.Empty;
            txtBoxAuxValue.Text = String.Empty;
        }

        /// <summary>
        /// Same worker-thread move as InitializeContacts. Action headers are fetched for the entity
        /// type name and id; no actions or no built menu items mean no menu. The menu is
        /// highlighted, closes and hides itself, and opens at the side chosen by showAtRight.
        /// </summary>
        private void BuildActionsAndShowContextMenu(FrameworkElement frameworkElement, string entityTypeName, string entityID, bool showAtRight = false)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<FrameworkElement, string, string, bool>(BuildActionsAndShowContextMenu, frameworkElement, entityTypeName, entityID, showAtRight);
            }
            else
            {
                var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], entityTypeName, entityID);

                SilverDispatcher.Send(() =>
                    {
                        if (actions == null || actions.Length == 0) return;
                        ContextMenuItem[] contextMenuItems = ContextMenuItemsBuilder.BuildActions(actions ?? new ActionHeader[] {}, entityTypeName, entityID, null);
                        if (contextMenuItems == null || contextMenuItems.Length == 0) return;
                        ContextMenuView contextMenuView = new ContextMenuView(contextMenuItems);
                        contextMenuView.Highlighted = true;
                        contextMenuView.AutoCloseMenu = contextMenuView.AutoHideMenu = true;
                        if (showAtRight)
                            contextMenuView.ShowAtRight(frameworkElement);
                        else
                            contextMenuView.ShowAtLeft(frameworkElement);
                    });
            }
        }

        private Address GetAddressObject()
        {
            Address address = new Address()
            {
                AddressId = Guid.NewGuid().ToString(),
            };

            //Split first is always address line 1
            String[] addressSplit = txtBoxAddress.Text.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);

            int arrayLength = addressSplit.Length;
            //First one is always the address line 1
            if (arrayLength > 0)
                address.AddressLine1 = addressSplit[0];

            if (arrayLength > 1)
                address.AddressLine2 = addressSplit[1];

            if (arrayLength > 2)
            {
                for (int i = 2; i < arrayLength; i++)
                {
                    address.AddressLine3 = string.Format("{0} {1}", address.AddressLine3, addressSplit[i]);
                }
            }

            string city;
            string county;
            string state;
            string country;

            // Detailed view reads the combos: with AllowAutoAdd on, the typed text is taken so
            // values not in the lists can be saved; otherwise only a selected list item counts and
            // typed text is ignored. Simple view copies each non-empty text box and leaves empty
            // ones unset.
            if (IsDetailedView)
            {
                if (settings != null && settings.AllowAutoAdd)
                {
                    city = cbCity.GetText();
                    address.City = city;

                    county = cbCounty.GetText();
                    address.County = county;

                    state = cbState.GetText();
                    address.State = state;

                    country = cbCountry.GetText();
                    address.Country = country;
                }
                else
                {
                    if (cbCity.SelectedItem != null)
                        address.City = cbCity.SelectedItem as string;
                    if (cbState.SelectedItem != null)
                        address.State = cbState.SelectedItem as string;
                    if (cbCounty.SelectedItem != null)
                        address.County = cbCounty.SelectedItem as string;
                    if (cbCountry.SelectedItem != null)
                        address.Country = cbCountry.SelectedItem as string;
                }
                if (!string.IsNullOrEmpty(txtBoxZipDetailMode.Text))
                    address.PostalCode = txtBoxZipDetailMode.Text;
            }
            else // SIMPLE MODE
            {
                if (!String.IsNullOrEmpty(txtBoxCity.Text))
                    address.City = txtBoxCity.Text;

                if (!String.IsNullOrEmpty(txtBoxState.Text))
                    address.State = txtBoxState.Text;

                if (!String.IsNullOrEmpty(txtBoxZip.Text))
                    address.PostalCode = txtBoxZip.Text;

                if (!String.IsNullOrEmpty(txtBoxCounty.Text))
                    address.County = txtBoxCounty.Text;

                if (!string.IsNullOrEmpty(txtBoxCountry.Text))
                    address.Country = txtBoxCountry.Text;
            }

            return address;
        }

        /// <summary>
        /// Fields come from the shared value box and the phone extras; an unchecked or
        /// indeterminate check box becomes false.
        /// </summary>
        private Phone GetPhoneObject(PhoneType type)
        {
            Phone phone = new Phone()
            {
                PhoneId = Guid.NewGuid().ToString(),
                PhoneNumber = txtBoxContactDetailValue.Text,
                AcceptSMS = chkBoxSMSCapable.IsChecked.GetValueOrDefault(),
                HasExtension = chkBoxHasExt.IsChecked.GetValueOrDefault(),
                Extension = txtBoxExtension.Text,
                TypeOfPhone = type
            };
            return phone;
        }

        /// <summary>
        /// Email and IM objects take their value from the shared main box with a fresh GUID id.
        /// </summary>
        private EmailAddress GetEmailAddressObject()
        {
            EmailAddress email = new EmailAddress()
            {
                EmailId = Guid.NewGuid().ToString(),
                Address = txtBoxContactDetailValue.Text
            };
            return email;
        }

        private InstantMessengerAddress GetInstantMessengerObject(InstantMessengerNetwork network)
        {
            InstantMessengerAddress im = new InstantMessengerAddress()
            {
                InstantMessengerId = Guid.NewGuid().ToString(),
                InstantMessengerUserName = txtBoxContactDetailValue.Text,
                Network = network
            };
            return im;
        }

        /// <summary>
        /// Account falls back to the URL box when the main box is empty, which holds for Link, Blog
        /// and Website since their main box is hidden; a typed URL then becomes the account.
        /// </summary>
        private OtherContact GetOtherContactObject(OtherContactType otherContactType)
        {
            OtherContact otherContact = new OtherContact()
            {
                OtherContactId = Guid.NewGuid().ToString(),
                OtherContactTypeId = otherContactType.OtherContactTypeId,
                OtherContactTypeName = otherContactType.EntityName,
                Account = String.IsNullOrEmpty(txtBoxContactDetailValue.Text) ? txtBoxAuxValue.Text : txtBoxContactDetailValue.Text
            };
            return otherContact;
        }

        /// <summary>
        /// Moves to a worker thread, where it wraps the object in a DataPair named Input, gets an
        /// edit context for it and registers an editor, keeping the id in editorId for the close
        /// handlers. Back on the UI thread it requests a dialog 200 by 350 in size; if none is
        /// returned nothing is shown and the close handler never runs.
        /// </summary>
        private void ShowPropertyEditor(object outputValue, EventHandler dlgClosedHandler)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<object, EventHandler>(ShowPropertyEditor, outputValue, dlgClosedHandler);
            }
            else
            {
                var contextId = formEditService.GetEditObjectContext(SilverServices.Context, new DataPair() { Name = "Input", OutputValue = outputValue });
                editorId = contextProviderService.RegisterEditor(SilverServices.Context, contextId);

                SilverDispatcher.Send(() =>
                {
                    var ecdlg = LocalServicesHelper.EditObjectService.GetEditObjectDialog(contextId, default(PropertyEditorType), "Advanced", new Size(200d, 350d));

                    if (ecdlg != null)
                    {
                        ecdlg.Closed += dlgClosedHandler;
                        ecdlg.Show();
                    }
                });
            }

        }

        /// <summary>
        /// Does nothing without a provider. Reads the four lookup lists and the contact-info
        /// settings on a worker thread, then binds the combos and preselects the defaults. Setting
        /// SelectedItem fires the cascade handlers, so a default country starts a load of its
        /// states, which is dropped if a default state is already selected by then.
        /// </summary>
        private void InitializeAddressDetailLists()
        {
            if (ContactInfoDetailsProvider == null)
                return;
            SilverDispatcher.StartThread(() =>
               {
                   //Countries
                   var countries = ContactInfoDetailsProvider.GetCountries();

                   //States
                   var states = ContactInfoDetailsProvider.GetStates();

                   //Cities
                   var cities = ContactInfoDetailsProvider.GetCities();

                   //Counties
                   var counties = ContactInfoDetailsProvider.GetCounties();

                   // This local settings shadows the portal settings field and holds the default
                   // country, state, city and county.
                   var settings = SilverServices.ContactInfoService.GetContactInfoSettings(SilverServices.Context);

                   SilverDispatcher.Send(() =>
                   {
                       cbCountry.ItemsSource = countries;

                       cbState.ItemsSource = states;

                       cbCity.ItemsSource = cities;

                       cbCounty.ItemsSource = counties;

                       if (settings != null)
                       {
                           cbCountry.SelectedItem = settings.DefaultCountry;

                           cbState.SelectedItem = settings.DefaultState;

                           cbCity.SelectedItem = settings.DefaultCity;

                           cbCounty.SelectedItem = settings.DefaultCounty;
                       }
                   });
               });
        }

        /// <summary>
        /// A missing settings object counts as allowing auto-add, so incremental search is on
        /// unless the portal turns AllowAutoAdd off.
        /// </summary>
        private void SetIncrementalSearch()
        {
            bool allowAutoAdd = settings != null ? settings.AllowAutoAdd : true;
            
            if (allowAutoAdd)
            {
                cbCountry.EnableIncrementalSearch = true;
                cbState.EnableIncrementalSearch = true;
                cbCity.EnableIncrementalSearch = true;
                cbCounty.EnableIncrementalSearch = true;
            }
            else
            {
                cbCountry.EnableIncrementalSearch = false;
                cbState.EnableIncrementalSearch = false;
                cbCity.EnableIncrementalSearch = false;
                cbCounty.EnableIncrementalSearch = false;
            }
        }

        /// <summary>
        /// Entries with a ContactPriorityID come first, sorted by ContactPriorityOrder; the rest
        /// follow in their original order. E.g. A (id set, order 2), B (no id), C (id set, order 1)
        /// gives C, A, B. Null or empty input gives an empty array.
        /// </summary>
        private IEnumerable<AbstractContactEntity> GetContactsOrderedByPriority(AbstractContactEntity[] contactEntities)
        {
            if (contactEntities == null || !contactEntities.Any()) return new AbstractContactEntity[] { };
            var contactEntititiesOrdered = contactEntities.GroupBy(c => !String.IsNullOrEmpty(c.ContactPriorityID));
            var orderedContactEntities = new List<AbstractContactEntity>();
            var unorderedContactEntities = new List<AbstractContactEntity>();
            foreach (var ce in contactEntititiesOrdered)
            {
                if (ce.Key)
                    orderedContactEntities = ce.OrderBy(c => c.ContactPriorityOrder).ToList();
                else
                    unorderedContactEntities = ce.ToList();
            }
            return orderedContactEntities.Concat(unorderedContactEntities);
        }

        private void ExecuteSetPreferenceOrderAction(string referenceID)
        {
            // Same worker-thread move as the other service calls; the found action runs back on
            // the UI thread through ActionHelper.ExecuteCommand with the owner type name and the
            // reference id.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string>(ExecuteSetPreferenceOrderAction, referenceID);
            }
            else
            {
                // Only actions named "Set Contact Order" match, and the first one
                // returned is executed. When none match, the link does nothing.
                var actions = SilverServices.FolderService.SearchForActionsForAnyEntity(SilverServices.Context, new EntityActionType[1]
                    , typeof(ContactInfoOwner).FullName, referenceID, new string[] { "Set Contact Order" }, ActionSearchType.Name);

                if (actions != null && actions.Length > 0)
                    SilverDispatcher.Send(ActionHelper.ExecuteCommand, actions[0], SilverServices.Context, typeof(ContactInfoOwner).FullName,referenceID,string.Empty);
            }
        }

        /// <summary>
        /// Only ever turns the link on; null settings or ShowContactOrder false leave it at false.
        /// </summary>
        private void SetModelData()
        {
            if (settings != null && settings.ShowContactOrder)
                ShowContactOrderLink = true;            
        }

        /// <summary>
        /// Client event id registered on load and unregistered on unload.
        /// </summary>
        internal const string CONTACT_INFO_CHANGED_EVENT_ID = "ContactInfoChangedEventID";

        /// <summary>
        /// Bus that carries every change message the editor listens to in AddEventListeners.
        /// </summary>
        internal const string CONTACT_INFO_CHANGED_NOTIFICATION_BUS = "ContactInfoChangedNotificationBus";

        #endregion

        #region Properties

        /// <summary>
        /// Null in simple view; the detailed-view add path, the cascade handlers and
        /// InitializeAddressDetailLists read it.
        /// </summary>
        public IContactDetailsProvider ContactInfoDetailsProvider { get; set; }

        /// <summary>
        /// Raises no change notification; GetAddressObject and btnAddNewAddress_Click read it on
        /// each call, so it must be set before the address form is used.
        /// </summary>
        public bool IsDetailedView
        {
            get { return isDetailedView; }
            set { isDetailedView = value; }
        }

        /// <summary>
        /// Raises PropertyChanged so bindings on the close button can follow it.
        /// </summary>
        public bool ShowCloseButton
        {
            get { return showCloseButton; }
            set
            {
                showCloseButton = value;
                OnPropertyChanged("ShowCloseButton");
            }
        }

        /// <summary>
        /// Set from SetModelData when the portal settings ask for the contact-order link.
        /// </summary>
        public bool ShowContactOrderLink
        {
            get { return showContactOrderLink; }
            set
            {
                showContactOrderLink = value;
                OnPropertyChanged("ShowContactOrderButton");
            }
        }              

        /// <summary>
        /// Raised by btnClose_Click with the button's routed event args.
        /// </summary>
        public event EventHandler<RoutedEventArgs> OnCloseClicked;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; with no subscribers nothing happens.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
