/*
 * Model for the lock and re-login form: the current username, the username to enter, a required
 * password shown as a password field, and the appearance setting.
 */
using TorveNor.ServiceLayer.Services.Portal;
using System.ComponentModel.DataAnnotations;

namespace ZalvoVia.MVC.Host.Models.Account {
    public class LockPortalModel {
        public string Username { get; set; }
        public string UsernameToEnter { get; set; }

        [Required(ErrorMessage = "Password required")]
        [DataType( DataType.Password )]
        [Display( Name = "Password" )]
        public string Password { get; set; }

        public AutoLockReloginAppearance AutoLockReloginAppearance { get; set; }
    }
}
