namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Vertical stack offered for responsive layouts; it stacks and exports its children as the
    /// vertical stack does.
    /// </summary>
    public class ResponsiveVerticalStack : SilverVerticalStack
    {
    }
}
