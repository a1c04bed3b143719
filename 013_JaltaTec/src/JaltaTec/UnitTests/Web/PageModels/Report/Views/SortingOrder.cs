namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    /// <summary>
    /// None is 0, so an unset SortingOrder reads as None.
    /// </summary>
    public enum SortingOrder
    {
        None,
        Ascending,
        Descending
    }
}
