/*
 * Authorization attribute that passes only when the rights object's IsAdministrator property
 * equals true.
 */
#region using



#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    public class CheckAuthorizationIsModuleRightsAdminAttribute : CheckAuthorizationSettingIsTrueAttribute
    {
        public CheckAuthorizationIsModuleRightsAdminAttribute()
            : base("IsAdministrator")
        {
        }
    }

}
