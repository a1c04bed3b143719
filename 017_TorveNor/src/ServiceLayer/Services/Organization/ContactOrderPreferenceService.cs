/*
 * Looks up contact order preference records by exact name, on top of the generic entity service
 * that supplies the orm field used here.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [RegisterUser]
    [AutoRegisterService("ContactOrderPreferenceService", typeof(IContactOrderPreferenceService))]
    public class ContactOrderPreferenceService : BaseEntityService<ContactOrderPreference>, IContactOrderPreferenceService
    {
        public static IContactOrderPreferenceService Instance => ServicesHolder.GetService<IContactOrderPreferenceService>(() => new ContactOrderPreferenceService());

        #region IContactOrderPreferenceService Members

        /// <summary>
        /// Matches entity_name exactly and returns the record only when exactly one row matches; no
        /// match, several matches or a null array from the ORM all give null.
        /// </summary>
        public ContactOrderPreference GetContactOrderPreferenceByName(AbstractUserContext userContext, string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                throw new ArgumentNullException("entityName");
            }

            ContactOrderPreference[] entities = orm.Fetch(new WhereCondition[]{
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, entityName)
            });
            if (entities != null && entities.Length == 1)
            {
                return entities[0];
            }
            return null;
        }

        #endregion

    }
}
