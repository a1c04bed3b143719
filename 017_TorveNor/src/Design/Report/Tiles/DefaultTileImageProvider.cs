/*
 * Attaches to each tile the image whose file name, without its extension, matches the tile name,
 * falling back to the "Other" image. The image list is read from the "reporting_tiles" subfolder
 * of the shared images folder and cached per instance. Each image's bytes are then fetched by id
 * under the current user's context.
 */
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.Design.Report.Tiles
{
    public class DefaultTileImageProvider : ITileImageProvider
    {
        private const string OtherTileName = "Other";
        private const string FlowTileName = "Flow";
        private const string RuleTileName = "Rule";


        /// <summary>
        /// Cache of the folder's image documents. It stays null until a load finds the folder, and
        /// becomes empty after a failed load.
        /// </summary>
        private ImageDocument[] images;
        public DefaultTileImageProvider()
        {
        }

        public virtual void ProcessTile(TileData tileData)
        {

            if (tileData == null)
            {
                return;
            }
            string tileName = tileData.Name;
            tileData.Image = this.GetImage(tileName);

            if (tileData.Image == null)
            {
                tileData.Image = this.GetImage(OtherTileName);
            }
        }

        /// <summary>
        /// Returns null when no stored image matches or the fetch throws. Callers such as
        /// ProcessTile treat null as "try a fallback".
        /// </summary>
        protected byte[] GetImage(string imageName)
        {
            byte[] retVal = null;
            string imageId = null;

            // If no "reporting_tiles" folder exists, images stays null, so every later call lists
            // the folders again. A thrown exception instead caches an empty array and stops
            // further loading.
            if (images == null)
            {
                try
                {
                    Folder[] rootFolders = FolderService.Instance.GetSubFolders(new SystemUserContext(), "SHARED IMAGES FOLDER");
                    Folder imageFolder = null;

                    foreach (Folder folder in rootFolders)
                    {
                        if (folder.EntityName == "reporting_tiles")
                        {
                            imageFolder = folder;
                            break;
                        }
                    }

                    if (imageFolder != null)
                    {
                        images = ImageService.Instance.GetStoredImages(new SystemUserContext(), imageFolder.FolderID);
                    }
                }
                catch (Exception)
                {
                    images = new ImageDocument[0];
                }
            }

            foreach (ImageDocument doc in images ?? new ImageDocument[0])
            {
                // Strips only the last extension, so "Today.png" matches "Today" while "a.b.png"
                // becomes "a.b". The comparison is case-sensitive.
                string fileName = doc.Name.Contains(".") ? doc.Name.Substring(0, doc.Name.LastIndexOf('.')) : doc.Name;

                if (fileName.Equals(imageName))
                {
                    imageId = doc.ImageId;
                    break;
                }
            }

            if (imageId != null)
            {
                try
                {
                    retVal = ImageService.Instance.GetStoredImageById(UserContextHolder.GetCurrent(), imageId);
                }
                catch (Exception)
                {
                    retVal = null;
                }
            }

            return retVal;
        }
    }
}
