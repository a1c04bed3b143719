/*
 * Registers with the ORM a database object built from the view_ElementRegistrationPermissions.sql
 * script. It lists element registration, folder and account folder access right as its base types.
 */
using System;
using System.Data.SqlClient;
using TorveNor.Data;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
	internal class ElementPermissionsView : ORMDatabaseObject
	{
        public override string SqlScriptName => "view_ElementRegistrationPermissions.sql";
        public override System.Type[] ORMBacisTypes => new[] { typeof(ElementRegistration), typeof(Services.Folder.Folder), typeof(Services.Folder.AccountFolderAccessRight) };
    }
}
