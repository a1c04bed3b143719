namespace TorveNor.Design.Hints.Portal
{
    public partial class DefaultPortalHintFactory : IHintFactory
    {
    }
}
