/*
 * Plain data holder for a person's account details: first name, middle initial and last name, a
 * two-line postal address with city, state, country and postal code, plus an email address and a
 * Twitter id. The DisplayName attributes supply the label text that MVC label helpers show beside
 * each field.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Web;
using Newtonsoft.Json;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Comment;

namespace ZalvoVia.Mvc.Host.Models.Account
{
    public class AccountInfoModel
    {
        /// <summary>
        /// Unlike the other properties it has no DisplayName, so label helpers fall back to the
        /// property name.
        /// </summary>
        public string FolderID { get; set; }

        [DisplayName("First Name:")]
        public string FirstName{ get; set; }

        [DisplayName("Middle Initial:")]
        public string MiddleInitial { get; set; }

        [DisplayName("Last Name:")]
        public string LastName { get; set; }

        [DisplayName("Address 1:")]
        public string Address1 { get; set; }
        
        [DisplayName("Address 2:")]
        public string Address2 { get; set; }
        
        [DisplayName("City:")]
        public string City { get; set; }
        
        [DisplayName("State:")]
        public string State { get; set; }

        [DisplayName("Country:")]
        public string Country { get; set; }
        
        [DisplayName("Postal Code:")]
        public string PostalCode { get; set; }

        [DisplayName("Email Address:")]
        public string EmailAddress { get; set; }

        [DisplayName("Twitter Id:")]
        public string TwitterId { get; set; }


    }
}
