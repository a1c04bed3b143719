namespace Welnotec.Components
{
    /// <summary>
    /// The character a password box shows for each typed character.
    /// </summary>
    public enum SilverPasswordChar
    {
        Dot,
        Star
    }
}
