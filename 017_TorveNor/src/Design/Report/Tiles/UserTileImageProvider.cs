/*
 * Declares a public class with no fields, methods or behaviour.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Report.Tiles
{
   public class UserTileImageProvider
   {
   }
}
