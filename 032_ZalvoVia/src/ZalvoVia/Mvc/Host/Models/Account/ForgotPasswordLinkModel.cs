/*
 * Link model whose ToString builds a relative login URL and adds the username as a query value
 * when one is set.
 */
namespace ZalvoVia.MVC.Host.Models.Account {
    public class ForgotPasswordLinkModel {
        public string LinkText { get; set; }
        public string BaseUrl { get { return "login"; } }
        public string UserName { get; set; }
        /// <summary>
        /// UserName "bob" gives "login?uname=bob". A null or blank name gives just "login". The
        /// name is inserted without URL encoding.
        /// </summary>
        public override string ToString() {
            return !string.IsNullOrWhiteSpace( UserName ) ? string.Format( "{0}?uname={1}", BaseUrl, UserName ) : BaseUrl;
        }
    }
}
