namespace TorveNor.ServiceLayer.Services.Relations
{
    public class Relation : TorveNor.ServiceLayer.AbstractFolderEntity
    {
    }
}
