namespace NorbeTix.UI.Core
{
    /// <summary>
    /// An editor of the designer: a property editor or an object editor.
    /// </summary>
    public interface IEditor
    {
    }
}
