namespace TorveNor.Design.Page
{
    /// <summary>
    /// A stored document shown on the view page of a process.
    /// </summary>
    public class ProcessViewDocument : AbstractProcessViewDocument
    {
        public ProcessViewDocument(ServiceLayer.Services.Document.Document document)
            : base(document)
        {
        }
    }
}
