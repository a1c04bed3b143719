/*
 * Keeps the portal's translatable strings and their translations as TranslationEntity objects in
 * folders: a fixed translations folder, a master list folder inside it, and one folder per
 * language beside the master list. EnsureFolders creates the two fixed folders on first use, and
 * every read of languages or of the master list goes through it. The master list decides which
 * strings exist; a language folder holds only the strings translated so far, matched to master
 * entries by exact FromString. Help messages live in the master list under a key, with their
 * default text as FromString, so their translations are looked up like any other string. Writing a
 * translation drops the language's cached dictionary and notifies clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Translation
{
    /// <summary>
    /// Translations of the portal's strings. The master translation list holds every string that
    /// needs translating (and the help messages); each language is a folder under the
    /// translations folder holding the translations into that language (TranslationEntity).
    /// </summary>
    [AutoRegisterService("TranslationService", typeof(ITranslationService))]
    public class TranslationService : AuthenticatedService, ITranslationService
    {
        /// <summary>
        /// Stored folders are found by these ids; a different value would make EnsureFolders create
        /// new empty folders and leave the existing languages and master list unreachable.
        /// </summary>
        public const string TRANSLATIONS_FOLDER_ID = "TRANSLATIONS FOLDER";
        public const string MASTER_TRANSLATION_LIST_FOLDER_ID = "MASTER TRANSLATION LIST FOLDER";

        /// <summary>
        /// The class keeps no instance state; these mappers and the lock below are shared by every
        /// instance and thread.
        /// </summary>
        private static ORM<Folder.Folder> folderOrm = new ORM<Folder.Folder>();
        private static ORM<TranslationEntity> orm = new ORM<TranslationEntity>();
        /// <summary>
        /// One lock serializes folder creation, additions to the master list and help message
        /// writes, so concurrent callers do not store duplicates; the lock is re-entrant, which
        /// matters because NeedsTranslation and AddHelpMessageNeeded call GetMasterList, and
        /// through it EnsureFolders, while holding it.
        /// </summary>
        private static readonly object lockObject = new object();

        public static ITranslationService Instance
        {
            get { return ServicesHolder.GetService<ITranslationService>(delegate { return new TranslationService(); }); }
        }

        #region folders

        /// <summary>
        /// The translations folder and the master list in it; made when first needed.
        /// </summary>
        private static void EnsureFolders()
        {
            lock (lockObject)
            {
                if (!folderOrm.Exists(TRANSLATIONS_FOLDER_ID, false))
                {
                    // The translations folder hangs under the root folder and the master list
                    // under it, so this check must come before the next one.
                    new Folder.Folder(TRANSLATIONS_FOLDER_ID, "Translations", Constants.ROOT_FOLDER_ID)
                    {
                        FolderBehaviorType = typeof(TranslationsFolderBehavior).FullName
                    }.Store();
                }
                if (!folderOrm.Exists(MASTER_TRANSLATION_LIST_FOLDER_ID, false))
                {
                    new Folder.Folder(MASTER_TRANSLATION_LIST_FOLDER_ID, "Master Translation List", TRANSLATIONS_FOLDER_ID)
                    {
                        FolderBehaviorType = typeof(MasterTranslationListFolderBehavior).FullName
                    }.Store();
                }
            }
        }

        /// <summary>
        /// Language folders are the direct children of the translations folder other than the
        /// master list; a null result from the folder lookup becomes an empty array.
        /// </summary>
        private static Folder.Folder[] GetLanguageFolders()
        {
            EnsureFolders();
            return (Folder.Folder.GetEntitiesInFolder<Folder.Folder>(TRANSLATIONS_FOLDER_ID) ?? new Folder.Folder[0])
                .Where(f => f.FolderID != MASTER_TRANSLATION_LIST_FOLDER_ID)
                .ToArray();
        }

        private static TranslationEntity[] GetEntities(string folderId)
        {
            // A missing language folder arrives here as a null id and yields no entities, which
            // callers treat as a language with nothing translated.
            if (string.IsNullOrEmpty(folderId))
                return new TranslationEntity[0];
            return Folder.Folder.GetEntitiesInFolder<TranslationEntity>(folderId) ?? new TranslationEntity[0];
        }

        private static TranslationEntity[] GetMasterList()
        {
            EnsureFolders();
            return GetEntities(MASTER_TRANSLATION_LIST_FOLDER_ID);
        }

        private static string GetUserLanguage(AbstractUserContext userContext)
        {
            // The account's language wins; with no context, no account or an empty name, the
            // portal's default language is used, which may itself be empty.
            Account account = userContext == null ? null : userContext.GetAccount();
            string language = account == null ? null : account.LanguageName;
            return string.IsNullOrEmpty(language) ? PortalSettingsService.GetInternalPortalSettings().DefaultLanguage : language;
        }

        private static void LanguageChanged(string languageName)
        {
            // Drops the cached translations of the language so the next read builds them from the
            // stored entities, then sends a LanguageTranslationChangedEvent for it.
            TranslationServiceHelper.translationDataDicts.Remove(languageName);
            ClientEventsService.SendEvent(languageName, new LanguageTranslationChangedEvent(languageName));
        }

        #endregion

        #region languages

        public string[] GetLanguages(AbstractUserContext userContext)
        {
            // Names come from the folders' EntityName, sorted with the default string ordering.
            return GetLanguageFolders().Select(f => f.EntityName).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// The folder of the language named key (case ignored), or null.
        /// </summary>
        public Folder.Folder GetLanguageFolder(AbstractUserContext userContext, string key)
        {
            // If two folders differ only in letter case, the first one returned by the folder
            // lookup wins.
            return GetLanguageFolders().FirstOrDefault(f => string.Equals(f.EntityName, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A language that exists already is left as it is.
        /// </summary>
        public void AddLanguage(AbstractUserContext userContext, string languageName)
        {
            // Null, empty and whitespace-only names are refused; a name matching an existing
            // language in any letter case adds nothing, so 'english' is ignored when 'English'
            // exists.
            if (string.IsNullOrWhiteSpace(languageName))
                throw new ArgumentNullException("languageName");
            // This lookup also runs EnsureFolders, so the translations folder exists before the
            // language folder is stored under it.
            if (GetLanguageFolder(userContext, languageName) != null)
                return;
            new Folder.Folder(languageName, TRANSLATIONS_FOLDER_ID)
            {
                ExtensionData = new LanguageData()
            }.Store();
        }

        public void SetLanguage(AbstractUserContext userContext, string languageName)
        {
            // Needs a context with an account; its id is passed on.
            SetLanguageForUser(userContext, userContext.GetAccount().AccountID, languageName);
        }

        public void SetLanguageForUser(AbstractUserContext userContext, string accountId, string languageName)
        {
            // The name is stored as given; GetUserLanguage only replaces an empty one with the
            // portal default.
            Account account = new ORM<Account>().Fetch(accountId, false, false);
            if (account == null)
                throw new LoggedException("Account is not found by id: " + accountId);
            account.LanguageName = languageName;
            account.Store();
        }

        #endregion

        #region translations

        /// <summary>
        /// One entry per string of the master list: its translation into the language, or the
        /// string itself marked NotTranslated.
        /// </summary>
        public TranslationData[] GetTranslations(AbstractUserContext userContext, string languageName)
        {
            Folder.Folder folder = GetLanguageFolder(userContext, languageName);
            // Language entities by FromString; when the folder holds several for one string the
            // first wins, and entities with no FromString are left out.
            Dictionary<string, TranslationEntity> translated = GetEntities(folder == null ? null : folder.FolderID)
                .Where(t => t.FromString != null)
                .GroupBy(t => t.FromString)
                .ToDictionary(g => g.Key, g => g.First());

            // The result follows the master list, so strings translated in the folder but absent
            // from the master list are not returned, and an unknown language gives every string as
            // NotTranslated.
            return GetMasterList()
                .Where(m => !m.IsHelpMessage && m.FromString != null)
                .Select(m =>
                {
                    TranslationEntity t;
                    // An empty translation counts as missing. Example: master 'Save' and 'Cancel',
                    // folder Save to 'Lagre' and Cancel to '' gives Save translated and Cancel
                    // NotTranslated with a null TranslatedString.
                    bool found = translated.TryGetValue(m.FromString, out t) && !string.IsNullOrEmpty(t.TranslatedString);
                    // Tags always come from the master entry, not from the language's entity.
                    return new TranslationData
                    {
                        FromString = m.FromString,
                        TranslatedString = found ? t.TranslatedString : null,
                        NotTranslated = !found,
                        Tags = m.Tags
                    };
                })
                .ToArray();
        }

        public TranslationData[] GetMyTranslations(AbstractUserContext userContext)
        {
            string language = GetUserLanguage(userContext);
            // No user language and no portal default gives an empty array rather than an
            // untranslated list.
            return string.IsNullOrEmpty(language) ? new TranslationData[0] : GetTranslations(userContext, language);
        }

        /// <summary>
        /// The string itself when the language has no translation for it.
        /// </summary>
        public string GetTranslation(AbstractUserContext userContext, string languageName, string forString)
        {
            Folder.Folder folder = GetLanguageFolder(userContext, languageName);
            // Unlike GetTranslations this reads the language folder directly, so it also finds
            // translations of strings that are not in the master list; the match on FromString is
            // exact and case-sensitive.
            TranslationEntity translation = GetEntities(folder == null ? null : folder.FolderID).FirstOrDefault(t => t.FromString == forString);
            return translation == null || string.IsNullOrEmpty(translation.TranslatedString) ? forString : translation.TranslatedString;
        }

        public string GetMyTranslation(AbstractUserContext userContext, string forString)
        {
            return GetTranslation(userContext, GetUserLanguage(userContext), forString);
        }

        /// <summary>
        /// Adds the strings that are not in the master list yet.
        /// </summary>
        public void NeedsTranslation(AbstractUserContext userContext, string[] elements)
        {
            lock (lockObject)
            {
                // Help message entries are left out, so a string equal to a help message's default
                // text is still added as an ordinary entry.
                HashSet<string> known = new HashSet<string>(GetMasterList().Where(m => !m.IsHelpMessage).Select(m => m.FromString));
                // Null input adds nothing; blank strings are dropped and repeats collapse, and
                // known.Add also keeps a string from being stored twice in one call.
                foreach (string element in (elements ?? new string[0]).Where(e => !string.IsNullOrWhiteSpace(e)).Distinct())
                {
                    if (known.Add(element))
                    {
                        orm.Store(new TranslationEntity { FromString = element, EntityFolderID = MASTER_TRANSLATION_LIST_FOLDER_ID });
                    }
                }
            }
        }

        public void AddTextsToTranslationList(string text)
        {
            // Runs under a SystemUserContext; NeedsTranslation itself does not use the context.
            NeedsTranslation(new SystemUserContext(), new string[] { text });
        }

        public void SetTranslation(AbstractUserContext userContext, string languageName, string fromString, string translatedString)
        {
            // Unlike the read methods, an unknown language is an error here.
            Folder.Folder folder = GetLanguageFolder(userContext, languageName);
            if (folder == null)
                throw new LoggedException("Language is not found: " + languageName);

            // The string joins the master list first, so a translation set for a new string shows
            // up in GetTranslations.
            NeedsTranslation(userContext, new string[] { fromString });
            // An existing entity for the string is updated rather than duplicated; an empty
            // translatedString is stored and then reads as not translated.
            TranslationEntity translation = GetEntities(folder.FolderID).FirstOrDefault(t => t.FromString == fromString)
                ?? new TranslationEntity { FromString = fromString, EntityFolderID = folder.FolderID };
            translation.TranslatedString = translatedString;
            orm.Store(translation);
            // The folder's own EntityName is used, so the cache entry dropped is the one under the
            // stored spelling even when languageName differed in case.
            LanguageChanged(folder.EntityName);
        }

        public string[] GetUntranslatedStringsForLanguage(AbstractUserContext userContext, string languageName)
        {
            return GetTranslations(userContext, languageName).Where(t => t.NotTranslated).Select(t => t.FromString).ToArray();
        }

        public string[] GetAllStringsToBeTranslated(AbstractUserContext userContext)
        {
            // Includes entries with a null FromString, which GetTranslations leaves out.
            return GetMasterList().Where(m => !m.IsHelpMessage).Select(m => m.FromString).ToArray();
        }

        public bool HasUntranslatedStrings(AbstractUserContext userContext, string languageName)
        {
            return GetTranslations(userContext, languageName).Any(t => t.NotTranslated);
        }

        /// <summary>
        /// The master list entries carrying any of the tags (all entries for an empty tag), with
        /// their translation into the language.
        /// </summary>
        public LanguageTranslationData[] GetTranslationsForTag(AbstractUserContext userContext, string language, string tag, bool includeOnlyUntranslated)
        {
            // A null or empty tag selects every non-help entry; otherwise an entry needs Tags that
            // contain the tag.
            HashSet<string> tagged = new HashSet<string>(GetMasterList()
                .Where(m => !m.IsHelpMessage && (string.IsNullOrEmpty(tag) || (m.Tags != null && m.Tags.Contains(tag))))
                .Select(m => m.FromString));
            // includeOnlyUntranslated narrows the result to strings without a non-empty
            // translation.
            return GetTranslations(userContext, language)
                .Where(t => tagged.Contains(t.FromString) && (!includeOnlyUntranslated || t.NotTranslated))
                .Select(t => new LanguageTranslationData
                {
                    Language = language,
                    FromString = t.FromString,
                    TranslatedString = t.TranslatedString,
                    NotTranslated = t.NotTranslated,
                    Tags = t.Tags
                })
                .ToArray();
        }

        /// <summary>
        /// The tagged entries of every language; with includeMasterTranslationList also the master
        /// list entries themselves, with no language.
        /// </summary>
        public LanguageTranslationData[] GetTranslationsForTagAllLanguages(AbstractUserContext userContext, string tag, bool includeOnlyUntranslated, bool includeMasterTranslationList)
        {
            List<LanguageTranslationData> results = new List<LanguageTranslationData>();
            if (includeMasterTranslationList)
            {
                // Master entries come first, with no Language and marked NotTranslated;
                // includeOnlyUntranslated does not filter them.
                results.AddRange(GetMasterList()
                    .Where(m => !m.IsHelpMessage && (string.IsNullOrEmpty(tag) || (m.Tags != null && m.Tags.Contains(tag))))
                    .Select(m => new LanguageTranslationData { FromString = m.FromString, NotTranslated = true, Tags = m.Tags }));
            }
            // Then each language in the order GetLanguages sorts them; each pass reads the master
            // list and the language folder again.
            foreach (string language in GetLanguages(userContext))
            {
                results.AddRange(GetTranslationsForTag(userContext, language, tag, includeOnlyUntranslated));
            }
            return results.ToArray();
        }

        /// <summary>
        /// Each text paired with its translation into the user's language.
        /// </summary>
        public DataPair[] GetTranslatedTexts(AbstractUserContext userContext, string[] texts)
        {
            // Each text looks up the user's language and reads the language folder anew; a null
            // texts array gives an empty result.
            return (texts ?? new string[0]).Select(t => new DataPair(t, GetMyTranslation(userContext, t))).ToArray();
        }

        #endregion

        #region help messages

        public string[] GetAllHelpMessages(AbstractUserContext userContext)
        {
            // Returns the keys, not the texts.
            return GetMasterList().Where(m => m.IsHelpMessage).Select(m => m.HelpMessageKey).ToArray();
        }

        /// <summary>
        /// Adds the help message, or gives its default text anew when the key exists.
        /// </summary>
        public TranslationEntity AddHelpMessageNeeded(AbstractUserContext userContext, string messageKey, string defaultMessage)
        {
            if (string.IsNullOrEmpty(messageKey))
                throw new ArgumentNullException("messageKey");
            lock (lockObject)
            {
                // An existing key keeps its entity and gets the new default text; since
                // translations are matched by FromString, changing the text leaves earlier
                // translations of the old text unused.
                TranslationEntity help = GetMasterList().FirstOrDefault(m => m.HelpMessageKey == messageKey)
                    ?? new TranslationEntity { HelpMessageKey = messageKey, EntityFolderID = MASTER_TRANSLATION_LIST_FOLDER_ID };
                help.FromString = defaultMessage;
                orm.Store(help);
                return help;
            }
        }

        /// <summary>
        /// Adds the help message only when the key is not there yet; returns the stored one.
        /// </summary>
        public TranslationEntity CheckAndAddHelpMessageNeeded(AbstractUserContext userContext, string messageKey, string defaultMessage)
        {
            // A key that exists is returned untouched even when defaultMessage differs; this check
            // runs outside the lock.
            TranslationEntity help = GetMasterList().FirstOrDefault(m => m.HelpMessageKey == messageKey);
            return help ?? AddHelpMessageNeeded(userContext, messageKey, defaultMessage);
        }

        public string GetHelpMessage(AbstractUserContext userContext, string messageKey)
        {
            return GetHelpMessageForLanguage(userContext, GetUserLanguage(userContext), messageKey);
        }

        /// <summary>
        /// The language's translation of the help message, else its default text; null for an
        /// unknown key.
        /// </summary>
        public string GetHelpMessageForLanguage(AbstractUserContext userContext, string languageName, string messageKey)
        {
            TranslationEntity help = GetMasterList().FirstOrDefault(m => m.HelpMessageKey == messageKey);
            if (help == null)
                return null;
            // No language, for example no user language and no portal default, gives the default
            // text.
            if (string.IsNullOrEmpty(languageName))
                return help.FromString;
            // The default text is translated like any other string and falls back to itself.
            return GetTranslation(userContext, languageName, help.FromString);
        }

        #endregion
    }
}
