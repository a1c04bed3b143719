namespace TorveNor.Design.Hints.Designer
{
    public partial class DefaultDesignerFolderHintFactory : IHintFactory
    {
    }
}
