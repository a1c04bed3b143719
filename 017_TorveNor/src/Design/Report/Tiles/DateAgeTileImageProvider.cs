/*
 * Image provider for date-age tiles: instead of matching an image to the tile name, it attaches
 * the single "DateArrow" image to tiles flagged HasImage.
 */
using TorveNor.Design.Report.Service.Utils;

namespace TorveNor.Design.Report.Tiles
{
    public class DateAgeTileImageProvider : DefaultTileImageProvider
    {
        private const string DateAgeImageName = "DateArrow";

        public override void ProcessTile(TileData tileData)
        {
            if (tileData == null)
            {
                return;
            }

            DateAgeTileData dateTileData = tileData as DateAgeTileData;

            // Only the count-style buckets ("3 Days", "2 Weeks", "3 Months", "2 Years") set
            // HasImage. Named buckets such as "Today" or "Last Week" get no image, and tiles that
            // are not DateAgeTileData are left untouched.
            if(dateTileData != null && dateTileData.HasImage == true)
            {
                tileData.Image = this.GetImage(DateAgeImageName);
            }
        }
    }
}
