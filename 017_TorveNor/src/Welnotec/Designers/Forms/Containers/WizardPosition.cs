namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Where a wizard panel shows its step navigation.
    /// </summary>
    public enum WizardPosition
    {
    }
}
