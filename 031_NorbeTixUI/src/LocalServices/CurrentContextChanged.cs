namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// An object that denotes that the clientside current context has been replaced
    /// </summary>
    public class CurrentContextChanged
    {
    }
}
