/*
 * Public enum with two CSS source kinds, Data and Url.
 */
namespace TorveNor.ServiceLayer.Services.CMS.CSS
{
    public enum CssSource
    {
        Data,
        Url
    }
}
