using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Chooses how a new folder gets its permissions. It is serialized, and the members have
    /// implicit values 0 to 3, so inserting one earlier shifts the stored values.
    /// </summary>
    [DataContract]
    public enum FolderPermissionBehavior
	{
        //When a folder is created it is given all of the permissions the creator has.
        [EnumMember]
        CopyPermissions,

        //When a folder is created the current user is given all permissions and no one else does.
        [EnumMember]
        SetCurrentUserAsOnlyPermission,

        //When a folder is created it does not grant any permissions to the current user and those permissions are determined by the parent folder.
        [EnumMember]
        InheritPermissions,

		//Like inheritance, but instead of using the AbstractEntity.Permissions, it uses the OrganizationService. This is important when the organization isn't a standard DB based implementation.
		[EnumMember]
		InheritPermissionsExclusive
	}
}
