/*
 * Image provider that reads the tile name as an account email and attaches that account's picture.
 * When the account is missing or has no picture, it uses the shared "Account" image, and any
 * exception leaves the tile with no image.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design.Report.Tiles
{
    public class UserImageTileProvider : ITileImageProvider
    {
        public void ProcessTile(TileData tileData)
        {

            byte[] retVal = null;
            string accountEmail = tileData.Name;

            try
            {
                SystemUserContext context = new SystemUserContext();
                Account account = AccountService.Instance.GetByEmail(context, accountEmail);
                if (account != null && account.AccountPictureID != null)
                {
                    retVal = ImageService.Instance.GetImageFromDocument(context, account.AccountPictureID);
                }
                else
                {
                    retVal = ImageService.Instance.GetStoredImage(context, "SHARED IMAGES FOLDER", "Account");
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            tileData.Image = retVal;
        }
    }

}
