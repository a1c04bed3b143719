/*
 * Internal callback shape that receives the parent type, member name, member type names and
 * exception, and returns an object.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage
{
    internal delegate object OnReadError(Type parentType, string gettingMemberName, string gettingMemberTypeName, string gettingMemberType, Exception ex);
}
