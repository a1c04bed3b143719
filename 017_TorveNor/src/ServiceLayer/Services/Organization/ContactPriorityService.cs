/*
 * Manages contact priority records: finding one by name, finding the highest priority, and seeding
 * default priorities at initialization. Every query goes through the orm field inherited from the
 * generic entity service.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [RegisterUser]
    [AutoRegisterService("ContactPriorityService", typeof(IContactPriorityService))]
    public class ContactPriorityService : BaseEntityService<ContactPriority>, IContactPriorityService, IInitializable
    {

        /// <summary>
        /// Returns the record only when exactly one row has this entity_name; zero or several
        /// matches give null.
        /// </summary>
        public ContactPriority GetContactPriorityByName(AbstractUserContext userContext, string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                throw new ArgumentNullException("entityName");
            }

            ContactPriority[] entities = orm.Fetch(new WhereCondition[]{
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, entityName)
            });
            if (entities != null && entities.Length == 1)
            {
                return entities[0];
            }
            return null;
        }
        /// <summary>
        /// Fetches a single row ordered by priority_order ascending, so the smallest number counts
        /// as highest; with the seeded defaults that is Primary at 0. Returns null when the table
        /// is empty.
        /// </summary>
        public ContactPriority GetHighestContactPriority(AbstractUserContext userContext)
        {
            var result = orm.Fetch(1, "priority_order", ORMResultOrder.Ascending);
            return result == null || result.Length == 0 ? null : result[0];
        }

        /// <summary>
        /// Returns null when no priority exists.
        /// </summary>
        public string GetHighestContactPriorityID(AbstractUserContext userContext)
        {
            var result = GetHighestContactPriority(userContext);
            return result?.ID;
        }
        public static IContactPriorityService Instance => ServicesHolder.GetService<IContactPriorityService>(() => new ContactPriorityService());

        #region IContactPriorityService Members
        /// <summary>
        /// Seeds Primary, Secondary and Tertiary with orders 0, 1 and 2 only when the fetch finds
        /// no records, so running it again adds nothing once any priority exists.
        /// </summary>
        public void Initialize()
        {
            var currentPriorities = orm.Fetch(false);
            if (currentPriorities == null || currentPriorities.Length == 0)
            {
                orm.Store(new ContactPriority { EntityName = "Primary", PriorityOrder = 0 });
                orm.Store(new ContactPriority { EntityName = "Secondary", PriorityOrder = 1 });
                orm.Store(new ContactPriority { EntityName = "Tertiary", PriorityOrder = 2 });
            }
        }
        #endregion
    }
}
