using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Users;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Security;
using TorveNor.ServiceLayer.Services.Resource;
using TorveNor.Design.Resources;

namespace TorveNor.Design.Report.Tiles
{
   /// <summary>
   /// Has no members; it only supplies the type name.
   /// </summary>
   public class UserTileImageProvider
   {
   }
}
