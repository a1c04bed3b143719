/*
 * Declares a WCF service contract for languages and translations: listing and adding languages,
 * reading and setting translated strings for a named language or for the caller, tracking strings
 * that still need translating, and help messages looked up by key. It derives from
 * IAuthenticatedService. Every operation except AddTextsToTranslationList takes an
 * AbstractUserContext as its first argument. Several of the operations that return arrays are
 * marked MethodCompressReply.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Translation
{
    /// <summary>
    /// ServiceKnownType registers LanguageTranslationChangedEvent with the WCF serializer, so
    /// instances of it can cross the wire where an operation declares only a base or object type.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(LanguageTranslationChangedEvent))]
    public interface ITranslationService : IAuthenticatedService
    {
        [OperationContract]
        string[] GetLanguages(AbstractUserContext userContext);

        [OperationContract]
        Folder.Folder GetLanguageFolder(AbstractUserContext userContext, string key);

        [OperationContract]
        void AddLanguage(AbstractUserContext userContext, string languageName);

        [OperationContract]
        [MethodCompressReply]
        TranslationData[] GetTranslations(AbstractUserContext userContext, string languageName);

        /// <summary>
        /// Unlike GetTranslations, the caller passes no language name here; GetMyTranslation has
        /// the same relation to GetTranslation.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        TranslationData[] GetMyTranslations(AbstractUserContext userContext);

        [OperationContract]
        string GetTranslation(AbstractUserContext userContext, string languageName, string forString);

        [OperationContract]
        string GetMyTranslation(AbstractUserContext userContext, string forString);

        [OperationContract]
        void NeedsTranslation(AbstractUserContext userContext, string[] elements);

        [OperationContract]
        void SetLanguage(AbstractUserContext userContext, string languageName);

        [OperationContract]
        void SetLanguageForUser(AbstractUserContext userContext, string accountId, string languageName);

        [OperationContract]
        void SetTranslation(AbstractUserContext userContext, string languageName, string fromString, string translatedString);

        [OperationContract]
        [MethodCompressReply]
        string[] GetUntranslatedStringsForLanguage(AbstractUserContext userContext, string languageName);
        
        [OperationContract]
        [MethodCompressReply]
        string[] GetAllStringsToBeTranslated(AbstractUserContext userContext);

        [OperationContract]
        bool HasUntranslatedStrings(AbstractUserContext userContext, string languageName);

        [OperationContract]
        string[] GetAllHelpMessages(AbstractUserContext userContext);

        [OperationContract]
        TranslationEntity AddHelpMessageNeeded(AbstractUserContext userContext, string messageKey, string defaultMessage);

        /// <summary>
        /// Has the same parameters and return type as AddHelpMessageNeeded; in this contract the
        /// two differ only by name.
        /// </summary>
        [OperationContract]
        TranslationEntity CheckAndAddHelpMessageNeeded(AbstractUserContext userContext, string messageKey, string defaultMessage);
        
        [OperationContract]
        string GetHelpMessage(AbstractUserContext userContext, string messageKey);
  
        [OperationContract]
        string GetHelpMessageForLanguage(AbstractUserContext userContext, string languageName, string messageKey);

        /// <summary>
        /// The only operation in this contract with no AbstractUserContext parameter.
        /// </summary>
        [OperationContract]
        void AddTextsToTranslationList(string text);

        [OperationContract]
        [MethodCompressReply]
        LanguageTranslationData[] GetTranslationsForTag(AbstractUserContext userContext, string language, string tag ,bool includeOnlyUntranslated);

        /// <summary>
        /// Covers all languages, so it takes no language argument. Compared with
        /// GetTranslationsForTag, includeMasterTranslationList is the extra flag.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        LanguageTranslationData[] GetTranslationsForTagAllLanguages(AbstractUserContext userContext, string tag, bool includeOnlyUntranslated, bool includeMasterTranslationList);

        [OperationContract]
        ServiceLayer.Services.ContextData.DataPair[] GetTranslatedTexts(AbstractUserContext userContext, string[] texts);

    }

}
