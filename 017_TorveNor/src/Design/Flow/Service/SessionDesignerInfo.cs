using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// The name, description and owner of an element as edited in a designer session. They are
    /// read from the element's registration when the session opens and written back to it when
    /// the element is saved.
    /// </summary>
    [DataContract]
    public class SessionDesignerInfo
    {
        public SessionDesignerInfo()
        {
        }

        public SessionDesignerInfo(ElementRegistration registration)
        {
            if (registration != null)
            {
                this.Name = registration.EntityName;
                this.Description = registration.EntityDescription;
                this.OwnerEmail = registration.OwnerEmail;
            }
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string OwnerEmail { get; set; }

        /// <summary>
        /// Writes the edited values to the registration being saved; a null value leaves that
        /// field as it is.
        /// </summary>
        public void UpdateRegistration(ElementRegistration registration)
        {
            if (this.Name != null)
                registration.EntityName = this.Name;
            if (this.Description != null)
                registration.EntityDescription = this.Description;
            if (this.OwnerEmail != null)
                registration.OwnerEmail = this.OwnerEmail;
        }
    }
}
