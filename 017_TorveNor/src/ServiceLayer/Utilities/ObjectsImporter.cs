namespace TorveNor.ServiceLayer.Utilities
{
    public class ObjectsImporter
    {
    }
}
