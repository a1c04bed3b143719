/*
 * Reads and sets an account's manager, stored as a relation whose RelationInfoId equals a fixed
 * identifier. GetManager returns the target account of the first such relation, or null.
 * SetManager resolves the manager by email or ID, replaces the first differing manager relation
 * and stores a new one.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.ServiceLayer.Services.Relations
{
    [ShapeImageAndColorProvider(null, "essentials|users.svg")]
    [AutoRegisterMethodsOnClass(true, "System", "Accounts")]
    public static class RelationsSteps
    {
        /// <summary>
        /// Both methods treat only relations with this RelationInfoId as manager links.
        /// </summary>
        private const string MANAGER_RELATION_INFO_ID = "7564936a-e6fd-442d-a8c1-4752f167628a";

        public static Account GetManager(string accountId)
        {
            Relation[] relations = RelationService.Instance.GetRelationsForAccount(UserContextHolder.GetCurrent(), accountId, false);
            if (relations != null && relations.Length > 0)
            {
                foreach (Relation r in relations)
                {
                    // The first manager relation with a non-null target wins; any later manager
                    // relations are ignored.
                    if (r.RelationInfoId == MANAGER_RELATION_INFO_ID && r.ToAccountId != null)
                    {
                        return AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), r.ToAccountId);
                    }
                }
            }
            return null;
        }

        public static void SetManager(string accountId, string managerIdentifier, AccountIdentifierType identifierType)
        {
            if (managerIdentifier == null)
            {
                throw new LoggedException("no manager identifier specified");
            }
            Account managerAccount = null;
            // Any identifier type other than Email is looked up as an account ID.
            if (identifierType == AccountIdentifierType.Email)
            {
                managerAccount = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), managerIdentifier);
            }
            else
            {
                managerAccount = AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), managerIdentifier);
            }
            if (managerAccount == null)
            {
                throw new LoggedException("could not find account " + managerIdentifier);
            }
            Relation[] relations = RelationService.Instance.GetRelationsForAccount(UserContextHolder.GetCurrent(), accountId, false);
            bool doAdd = false;
            if (relations == null || relations.Length == 0)
            {
                doAdd = true;
            }
            else
            {
                // Only the first manager relation is inspected. If it already points to the
                // resolved manager, nothing is stored; otherwise it alone is deleted. Example: A's
                // first manager relation points to M1 and the call resolves M2, so A to M1 is
                // deleted and A to M2 is stored.
                doAdd = true;
                foreach (Relation r in relations)
                {
                    if (r.RelationInfoId == MANAGER_RELATION_INFO_ID)
                    {
                        if (managerAccount.AccountID == r.ToAccountId)
                        {
                            doAdd = false;
                            break;
                        }
                        new DynamicORM().Delete(r);
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

            }
            // Reached with doAdd true when no relations exist, no manager relation exists, or the
            // first one pointed elsewhere.
            if (doAdd)
            {
                AccountRelation relation = new AccountRelation();
                relation.AccountId = accountId;
                relation.ToAccountId = managerAccount.AccountID;
                relation.RelationInfoId = MANAGER_RELATION_INFO_ID;
                new DynamicORM().Store(relation);
            }
        }

    }
}
