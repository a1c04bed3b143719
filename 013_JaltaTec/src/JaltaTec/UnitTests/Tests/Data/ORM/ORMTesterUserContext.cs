/*
 * Supplies the account for the ORM tests. On the first call it looks up the account whose email
 * address is ORMTESTER, and creates and stores one if none exists. It keeps that account in a
 * static field, so every later call, from any instance, returns the same object.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    [Serializable]
    public class ORMTesterUserContext : AbstractUserContext
    {
        static Account account = null;

        public override Account GetAccount()
        {
            if (account == null)
            {
                var orm = new ORM<Account>();
                account = orm.Fetch(new WhereCondition[] {
                    new FieldWhereCondition("email_address", QueryMatchType.Equals, "ORMTESTER")
                }).FirstOrDefault();

                if (account == null)
                {
                    account = new Account();
                    account.EmailAddress = "ORMTESTER";
                    account.Store();
                }
                return account;
            }
            else
            {
                return account;
            }
        }
    }
}
