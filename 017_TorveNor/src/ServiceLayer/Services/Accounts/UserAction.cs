/*
 * Declares enums for account kinds, account identifiers, how a bad assignment is handled, hiding
 * notifications, and group kinds. Every member has an explicit number, so reordering members keeps
 * stored or sent values the same.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using System.Web;

using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Properties;
using System.Net.Mail;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public enum AccountType
    {
        Machine = 0,
        Person = 1
    }
    public enum AccountIdentifierType
    {
        Email=0,
        UserId=1
    }
    /// <summary>
    /// No member has the value 0, so an unset BadAssignment field, which defaults to 0, matches
    /// neither LogError nor ThrowException.
    /// </summary>
    public enum BadAssignment
    {
        LogError = 1,
        ThrowException = 2
    }
    public enum DoNotShowNotificationType
    {
        CurrentSession = 0,
        Today = 1,
        Ever = 2,
        AutoShow = 3
    }
    public enum GroupType
    {
        Local = 0,
        Remote = 1,
        RemoteMembersNotSynced = 2
    }
}
