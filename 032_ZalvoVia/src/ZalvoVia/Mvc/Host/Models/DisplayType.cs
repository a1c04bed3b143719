/*
 * Enumerates four data delivery styles, post data, REST, WCF and web service, each with a
 * Description label.
 */
using System.ComponentModel;

namespace ZalvoVia.Mvc.Host.Models
{
    public enum DisplayType
    {
        [Description("Post Data")]
        PostData, 

        [Description("REST")]
        REST, 

        [Description("WCF")]
        WCF,
        
        [Description("Webservice")]
        Webservice       
    }
}
