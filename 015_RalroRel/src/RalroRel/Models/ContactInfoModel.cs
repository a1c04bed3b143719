using TorveNor.ServiceLayer.Services.Organization;

namespace RalroRel.Models
{
    /// <summary>
    /// Request model for opening the editor of one contact value; TypeOfContact ("Address", "Phone",
    /// "Email", "IM" or "OtherContact") tells which of the values is edited.
    /// </summary>
    public class ContactInfoModel
    {
        public string TypeOfContact { get; set; }
        public string CallbackOfAdvancedDialog { get; set; }
        public Address Address { get; set; }
        public Phone Phone { get; set; }
        public EmailAddress EmailAddress { get; set; }
        public InstantMessengerAddress IMAddress { get; set; }
        public OtherContact OtherContact { get; set; }
    }
}
