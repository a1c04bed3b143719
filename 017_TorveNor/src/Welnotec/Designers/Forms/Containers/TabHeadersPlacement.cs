namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Where a tab container shows its tab headers.
    /// </summary>
    public enum TabHeadersPlacement
    {
        Top
    }
}
