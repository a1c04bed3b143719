namespace TorveNor.Design.Hints.PageForm
{
    public partial class DefaultPageHintFactory : IHintFactory
    {
    }
}
