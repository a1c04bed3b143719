namespace TorveNor.Design.Hints.PageForm
{
    public partial class DefaultFormHintFactory : IHintFactory
    {
    }
}
