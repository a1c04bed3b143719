/*
 * Declares the WCF service contract for saving, loading and clearing personalization of pages and
 * their parts, with the enums that scope it. The stored data is either data filter elements or
 * DataPair configuration values, split by area. Each operation takes the caller's user context and
 * names its target by folder, page and, where relevant, part id. Scope picks part or page level.
 * User scope picks session, one user or all users.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Filters;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Page.Personalization
{
    public enum ChartResetOptions
    {
        ResetPartForCurrentUser,
        ResetPartForAllUsers,
        ResetPageForCurrentUser,
        ResetPageForAllUsers
    }

    public enum PersonalizationArea
    {
        DataFilters,
        Configuration
    }

    public enum PersonalizationScope
    {
        Part,
        Page
    }

    /// <summary>
    /// Session is 0, so HasFlag(Session) is true for every value and cannot be tested as a bit.
    /// User | AllUsers gives 3, a combination with no name here.
    /// </summary>
    [Flags]
    public enum PersonalizationUserScope
    {
        Session = 0,
        User = 1,
        AllUsers = 2
    }

    public interface IPersonalizable
    {
        DataPair[] Personalization { get; set; }
    }

    public interface IPersonalizationValue
    {
        [WritableValue]
        [DataMember]
        PersonalizationArea Area { get; }

        [WritableValue]
        [DataMember]
        PersonalizationScopeDef PersonalizationScope { get; set; }

        [WritableValue]
        [DataMember]
        bool Stored { get; set; }
    }

    [ServiceContract]
    public interface IPersonalizationService
    {
        [OperationContract]
        AbstractDataFilter[] GetFilterElements(AbstractUserContext userContext, string folderId, string pageId, string partId, PersonalizationUserScope userScope);

        [OperationContract]
        AbstractDataFilter[] GetFilterElementsForPage(AbstractUserContext userContext, string folderId, string pageId, PersonalizationUserScope userScope);

        [OperationContract]
        void SaveFilterElement(AbstractUserContext userContext, string folderId, string pageId, string partId, AbstractDataFilter filter);

        [OperationContract]
        void SaveFilterElementForSession(AbstractUserContext userContext, string folderId, string pageId, string partId, PersonalizationScope scope, AbstractDataFilter filter);

        /// <summary>
        /// Optional parameter defaults on a service contract apply only to callers compiled against
        /// this interface. Every parameter still travels in the message.
        /// </summary>
        [OperationContract]
        Personalization SavePersonalization(AbstractUserContext userContext, DataPair value, string folderId, string pageId, PersonalizationScope scope, PersonalizationUserScope userScope, string partId = null);

        [OperationContract]
        Personalization[] SavePersonalizations(AbstractUserContext userContext, Personalization[] personalizations);

        /// <summary>
        /// The read operations default to AllUsers. ClearPersonalizationValuesByArea instead
        /// defaults to User and DataFilters, so omitting those arguments clears filter values at
        /// user scope only.
        /// </summary>
        [OperationContract]
        DataPair[] GetPersonalizations(AbstractUserContext userContext, string folderId, string pageId, string partId, PersonalizationUserScope userScope = PersonalizationUserScope.AllUsers);

        [OperationContract]
        DataPair[] GetPersonalizationsForPage(AbstractUserContext userContext, string folderId, string pageId, PersonalizationUserScope userScope = PersonalizationUserScope.AllUsers);

        [OperationContract]
        PagePersonalizationModel GetPagePersonalizationModel(AbstractUserContext userContext, string folderId, string pageId, PersonalizationUserScope userScope = PersonalizationUserScope.AllUsers);

        [OperationContract]
        void ClearPersonalizationValuesByArea(AbstractUserContext userContext, string folderId, string pageId, string partId, PersonalizationScope scope, PersonalizationUserScope userScope = PersonalizationUserScope.User, PersonalizationArea area = PersonalizationArea.DataFilters);

        [OperationContract]
        Personalization[] LoadAllForPage(AbstractUserContext userContext, string folderId, string pageId);

        [OperationContract]
        Personalization[] LoadPersonalizationForScope(AbstractUserContext userContext, string folderId, string pageId, PersonalizationScope scope, PersonalizationUserScope userScope, string partId);

        /// <summary>
        /// This takes no folder id. The reset option alone picks part or page, and the current user
        /// or all users.
        /// </summary>
        [OperationContract]
        void ClearPersonalizationByResetOption(AbstractUserContext userContext, ChartResetOptions chartResetOption, string partId, string pageId);
    }
}
