namespace Welnotec.Components
{
    /// <summary>
    /// Where a folder timeline takes its states from: the folder's states or states defined on the control.
    /// </summary>
    public enum TimlineStateSource
    {
        FolderId,
        DefineStates
    }
}
