namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// A filter whose offered values can change while it is shown; Refresh tells its editors to
    /// read them again.
    /// </summary>
    public interface IRefreshFilter
    {
        void Refresh();
    }
}
