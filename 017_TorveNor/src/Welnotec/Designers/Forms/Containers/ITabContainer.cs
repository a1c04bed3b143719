namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// A container that shows its children on tabs; the designer keeps the tab open at design time.
    /// </summary>
    public interface ITabContainer
    {
        string DesignTimeSelectedTabId { get; set; }
    }
}
