using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoVia.MVC.Host.Models.Account {
    /// <summary>
    /// Sign-in form; Username and Password are both required by validation.
    /// </summary>
    public class LoginViewModel {
        [Required(ErrorMessage = "Username required")]
        [Display(Name = "Username")]
        public string Username { get; set; }

        [ Required(ErrorMessage = "Password required" )]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }

        public bool ShowRememberMe { get; set; }
        [Display(Name = "Remember me:")]
        public bool RememberMe { get; set; }

        public string ContactUsUrl { get; set; }
        public string HelpUrl { get; set; }
        public bool CanRegister { get; set; }
        /// <summary>
        /// Whether the login page should show the default account credentials.
        /// </summary>
        public bool IsUsingDefaultCredentials { get; set; }
        public string NewsFeed { get; set; }

        public string AssignmentId { get; set; }
        public string FlowId { get; set; }
        public string ReturnUrl { get; set; }
        /// <summary>
        /// A free-form string that the view reads.
        /// </summary>
        public string DisplayType { get; set; }
        public string LoginThemeFilePath { get; set; }

        // this is used to tell the login page that a different page should be loaded inside (iframe most likely) of the login page.
        // This allows for scenarios such as statically loading pages
        public bool LoadExternalPanel { get; set; }


        [Display(Name = "Instance Name:")]
        public string SelectedInstance { get; set; }
        public IEnumerable<SelectListItem> Instances { get; set; }

        /// <summary>
        /// False for both a null and an empty instance list, so the view can skip the instance
        /// picker.
        /// </summary>
        public bool HasInstances {
            get {
                return Instances != null && Instances.Any();
            }
        }
    }
}
