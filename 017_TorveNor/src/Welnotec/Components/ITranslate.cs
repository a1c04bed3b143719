namespace Welnotec.Components
{
    /// <summary>
    /// A component whose texts are translated unless Translate is turned off.
    /// </summary>
    public interface ITranslate
    {
        bool Translate { get; }
    }
}
