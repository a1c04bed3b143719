using System.ComponentModel;

namespace ZalvoVia.Mvc.Host.Models
{
    /// <summary>
    /// Target client for a URL. The Description holds the display label.
    /// </summary>
    public enum UrlDisplayType
    {
        [Description("HTML")]
        HTML,
        [Description("Mobile")]
        Mobile,
        [Description("Tablet")]
        Tablet
    }

    /// <summary>
    /// Format of the data returned from a REST call.
    /// </summary>
    public enum RestDataOption
    {
        XML, JSON, Raw, Excel, CSV, Pdf, Html, RawJson, RawXml
    }

    /// <summary>
    /// How an item is referenced: by Id, by Path, by Alias, or by the element's own service URL;
    /// Unspecified when the reference is not chosen.
    /// </summary>
    public enum ReferBy
    {
        Id, Path, Alias, Url, Unspecified
    }
}
