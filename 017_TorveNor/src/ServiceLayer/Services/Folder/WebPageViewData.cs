/*
 * A folder view page that shows a web page by URL, with the flags RelativeToWebHost and
 * ShowBorder.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Folder level
    /// </summary>
    [DataContract]
    public class WebPageViewData : ViewPageData
    {
        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public bool RelativeToWebHost { get; set; }

        [DataMember]
        public bool ShowBorder { get; set; }
    }
}
