namespace Decisions.OAuth
{
    public class OAuthToken : TorveNor.ServiceLayer.AbstractFolderEntity
    {
    }
}
