/*
 * Plain data holder describing one document stored in a page's folder.
 */
namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    public class RelatedDocument
    {
        public string Name { get; set; }
        public string Extension { get; set; }
        public string Url { get; set; }
    }
}
