/*
 * Common base for forgot-password form models. It holds the login theme path and a link, and the
 * attribute makes model binding of this type go through ForgotPasswordModelBinder.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace ZalvoVia.MVC.Host.Models.Account {
    [ModelBinder( typeof( ForgotPasswordModelBinder ) )]
    public class ForgotPasswordModelBase {
        public ForgotPasswordModelBase() { }
        public ForgotPasswordModelBase( string themeFilePath ) {
            LoginThemeFilePath = themeFilePath;
        }
        public string LoginThemeFilePath { get; set; }
        public ForgotPasswordLinkModel Link { get; set; }
    }
}
