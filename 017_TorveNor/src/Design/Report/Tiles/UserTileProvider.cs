/*
 * Value tiles whose images are account pictures, supplied by UserImageTileProvider.
 */
namespace TorveNor.Design.Report.Tiles
{
    public class UserTileProvider : ValueTileProvider
    {
        public override ITileImageProvider GetTileProvider()
        {
            return new UserImageTileProvider();
        }
    }

}
