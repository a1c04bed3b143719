/*
 * Translates strings into the current user's language, backed by a per-language in-memory cache.
 * GetMyTranslatedText uses the account's language or falls back to the portal default. It returns
 * the text untouched unless translation is switched on or forced. Otherwise it looks the text up
 * in the dictionary from GetLanguageTranslationData, which loads each language once from
 * TranslationService and caches it in translationDataDicts. Unknown texts are queued on
 * AddTranslationEntityJob and stored as placeholders, so each one is queued only once while that
 * language stays cached. ClearlanguageList removes a language so that the next call loads it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Translation;

namespace TorveNor.Utilities
{
    public class TranslationServiceHelper
    {
        /// <summary>
        /// Maps a language name to a dictionary of source text to TranslationData. Each inner
        /// dictionary is built case-insensitive and is shared by every caller using that language.
        /// </summary>
        public static SyncDictionary<string, Dictionary<string, TranslationData>> translationDataDicts = new SyncDictionary<string, Dictionary<string, TranslationData>>();
        private static object lockObject = new object();

        public static string GetMyTranslatedText(string text, bool forceTranslate = false)
        {
            // Null and "" are returned before any user or settings lookup takes place.
            if (string.IsNullOrEmpty(text))
                return text;
            string userLanguage = UserContextHolder.GetCurrent()?.GetAccount()?.LanguageName;
            var PortalTranslationSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();

            if (string.IsNullOrEmpty(userLanguage))
            {
                // Used only when the account has no language or there is no current user or
                // account.
                userLanguage = PortalTranslationSettings?.DefaultLanguage;
            }
            
            // For example, "   " is returned as it is. Translation that is switched off can be
            // overridden only by forceTranslate, but a missing language cannot.
            if (string.IsNullOrEmpty(userLanguage)
                || (PortalTranslationSettings?.Translation != TranslateStrings.Yes && !forceTranslate) || string.IsNullOrWhiteSpace(text))
                return text;

            // This marker language adds the "**" prefix without touching the cache, so "Save"
            // becomes "**Save".
            if (userLanguage == "TEST LANGUAGE")
                return "**" + text;

            var translationDataDict = GetLanguageTranslationData(userLanguage);
            
            // The inner Dictionary is shared across threads, so reads and writes to it are made
            // under a lock on the dictionary itself.
            if (translationDataDict != null) lock (translationDataDict) {
                if (!translationDataDict.ContainsKey(text))
                {
                    // The placeholder has no TranslatedString, so later calls fall through to
                    // returning the text and do not queue it again.
                    AddTranslationEntityJob.Instance.Add(text);
                    translationDataDict.Add(text, new TranslationData() { FromString = text});
                }
                else
                {
                    // The lookup ignores case, so "save" finds an entry stored under "Save".
                    var translationEntity = translationDataDict[text];

                    // this check is actually here just to cover possible versioning issues.
                    if (translationEntity != null && !string.IsNullOrWhiteSpace(translationEntity.TranslatedString))
                        return translationEntity.TranslatedString;
                }
            }

            // Also reached for a new text or a placeholder, which means the caller gets the
            // untranslated source text.
            return text;
        }

        /// <summary>
        /// Uses double-checked loading: the unlocked check serves cached languages, and the check
        /// under lockObject keeps two threads from both loading the same language. The dictionary
        /// cached under this language is filled from GetMyTranslations for the current user
        /// context.
        /// </summary>
        public static Dictionary<string, TranslationData> GetLanguageTranslationData(string language)
        {
            if (string.IsNullOrEmpty(language))
                return null;
            
            if (translationDataDicts.ContainsKey(language))
                return translationDataDicts[language];
            
            lock (lockObject)
            {
                if (translationDataDicts.ContainsKey(language))
                    return translationDataDicts[language];
                // Entries that differ only in case are collapsed to the first one, because
                // otherwise ToDictionary with a case-insensitive comparer would throw on a
                // duplicate key.
                var dict = TranslationService.Instance.GetMyTranslations(UserContextHolder.GetCurrent())
                    .GroupBy(p => p.FromString, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

                translationDataDicts.Add(language, dict);
                return dict;
            }
            
        }

        internal static void ClearlanguageList(string language)
        {
            // Null, empty and uncached languages are ignored. The next GetLanguageTranslationData
            // call for the removed language loads it from the service again.
            if (!string.IsNullOrEmpty(language) && translationDataDicts.ContainsKey(language))
                translationDataDicts.Remove(language);
        }
    }
}
