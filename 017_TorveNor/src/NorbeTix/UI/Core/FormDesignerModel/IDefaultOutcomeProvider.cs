namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Marks a form component that brings its own outcome path with it.
    /// </summary>
    public interface IDefaultOutcomeProvider
    {
    }
}
