/*
 * Gives an extensible folder service the five module-rights operations by forwarding each one to
 * SecuredBaseEntityServiceHelper, with MR fixed by the class's third type parameter. Access rules
 * are declared only through the attributes on the class and its methods, and no checks are made in
 * the method bodies.
 */
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{

    // This class adds the secured module rights methods to a regular Extensible Folder service
    [UserSecurityCheck]
    public class SecuredBaseExtensibleFolderService<FD, FB, MR> : BaseExtensibleFolderService<FD, FB>, 
		ISecuredBaseEntityService<Folder, MR>
        where FD : AbstractEntityExtensionData, new()
        where FB : IFolderBehavior, new()
        where MR : AbstractModuleRights
    {

		/// <summary>
		/// Gets the MR.
		/// </summary>
		/// <returns>The MR.</returns>
		/// <param name="userContext">User context.</param>
		[IgnoreAccessRestrictions]
        public MR GetMyModuleRights(AbstractUserContext userContext)
        {
            // The helper uses the account of the given context, so this call needs no ID.
            return SecuredBaseEntityServiceHelper.GetMyModuleRights<MR>( userContext );
        }

        /// <summary>
        /// The remaining four methods carry the module-rights-admin attribute instead of
        /// IgnoreAccessRestrictions, and they act on accounts or groups other than the caller's.
        /// </summary>
        [CheckAuthorizationIsModuleRightsAdmin]
        public MR GetAccountModuleRights(AbstractUserContext userContext, string accountID)
        {
            return SecuredBaseEntityServiceHelper.GetAccountModuleRights<MR>( userContext, accountID );
        }

        [CheckAuthorizationIsModuleRightsAdmin]
        public void SetAccountModuleRights(AbstractUserContext userContext, string accountID, MR moduleRights)
        {
            // Exceptions from the helper, such as unknown account or unassigned rights, reach the
            // caller unchanged.
            SecuredBaseEntityServiceHelper.SetAccountModuleRights<MR>( userContext, accountID, moduleRights );
        }

        [CheckAuthorizationIsModuleRightsAdmin]
        public MR GetGroupModuleRights(AbstractUserContext userContext, string groupID)
        {
            return SecuredBaseEntityServiceHelper.GetGroupModuleRights<MR>( userContext, groupID );
        }

        [CheckAuthorizationIsModuleRightsAdmin]
        public void SetGroupModuleRights(AbstractUserContext userContext, string groupID, MR moduleRights)
        {
            // Replaces only an MR entry the group already has, keeping its UserRightsID.
            SecuredBaseEntityServiceHelper.SetGroupModuleRights<MR>( userContext, groupID, moduleRights );
        }
    }
}
