/*
 * Method aspect that, before the method runs, requires the calling user's account to hold a given
 * permission on one folder. The folder id and the required permission are fixed when the attribute
 * is declared. The user context is taken from the first method parameter whose declared type is a
 * user context. Nothing is done after the method runs.
 */
using TorveNor.AOP;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class CheckFolderPermissionAttribute : AspectMethodAttribute
    {
        private FolderPermission permissionToCheck;
        private string folderIdToCheck;

        public CheckFolderPermissionAttribute(string folderId, FolderPermission permissionLevel)
        {
            this.folderIdToCheck = folderId;
            this.permissionToCheck = permissionLevel;
        }

        public override string ToString()
        {
            return string.Format("Check {0} on folder {1}", permissionToCheck, folderIdToCheck);
        }

        /// <summary>
        /// Throws UserNotAuthorizedException to stop the call. Returning null lets it go ahead with
        /// no special instructions.
        /// </summary>
        public override BeforeMethodInstructions BeforeInvoke(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // find user context
            AbstractUserContext userContext = null;

            foreach (var p in beforeInvokeData.Parms)
            {
                // The match is by declared parameter type, so a null argument in that position
                // still ends the search and leads to the exception below.
                if (typeof(AbstractUserContext).IsAssignableFrom(p.ParamType))
                {
                    userContext = (AbstractUserContext)p.Value;
                    break;
                }
            }

            if (userContext == null)
                throw new UserNotAuthorizedException("No user context to test permissions");

            // The account's effective permission on the folder is asked for directly from the
            // folder service.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(userContext, folderIdToCheck, userContext.GetAccount().AccountID);

            // Every requested bit must be present. For example, requested 0b0110 against effective
            // 0b0100 gives 0b0100, not 0b0110, so the call is denied.
            if ((permissionToCheck & permission) != permissionToCheck)
                throw new UserNotAuthorizedException(string.Format("User doesn't have '{1}' permission on folder '{0}'", folderIdToCheck, permissionToCheck));

            return null;
        }

        public override void AfterInvoke(AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
        }
    }
}
