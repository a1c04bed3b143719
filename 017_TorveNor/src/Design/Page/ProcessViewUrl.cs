using TorveNor.ServiceLayer.Services.URL;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// A stored link shown on the view page of a process.
    /// </summary>
    public class ProcessViewUrl : AbstractProcessViewDocument
    {
        public ProcessViewUrl(UrlEntity url)
            : base(url)
        {
        }

        public string Url
        {
            get { return ((UrlEntity)this.Entity).Url; }
        }
    }
}
