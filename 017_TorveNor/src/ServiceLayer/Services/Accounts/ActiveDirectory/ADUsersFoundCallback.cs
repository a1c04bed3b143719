/*
 * Callback that receives an Active Directory server registration and a map from string keys to
 * member arrays.
 */
namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    using System.Collections.Generic;
    public delegate void ADUsersFoundCallback(PortableActiveDirectoryServerRegistation server, Dictionary<string, ActiveDirectoryMember[]> groupUserMap);
}
