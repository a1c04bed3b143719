namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// How a stack sizes its children: each at its own desired size, or stretched into the
    /// room the stack has beyond what they need.
    /// </summary>
    public enum SilverStackFillMode
    {
        None,
        FillOnlyNeeded
    }
}
