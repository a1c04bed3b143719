/*
 * Defines the callback shape that receives a directory server registration and a map from string
 * keys to arrays of directory members.
 */
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public delegate void ADUsersFoundCallback(PortableActiveDirectoryServerRegistation server, Dictionary<string,ActiveDirectoryMember[]> groupUserMap);
}
