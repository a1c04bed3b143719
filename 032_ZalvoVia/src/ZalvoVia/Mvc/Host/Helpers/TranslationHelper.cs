/*
 * Translates display text into the current account's language, or into the portal's default
 * language when the account has none. Translations are kept per language in a dictionary stored in
 * the server instance cache under a fixed key. The first lookup for a language loads translations
 * from the translation service under a global lock, and later lookups reuse the cached dictionary.
 * Text with no entry is sent to the translation service and stored as an untranslated entry, so it
 * is sent only once while that language stays cached. ClearlanguageList drops a language so that
 * its translations are loaded again on next use.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZalvoVia.Security;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class TranslationHelper
    {
        private static Log log = new Log("TranslationHelper");

        /// <summary>
        /// When the portal language has this name, text gets a "**" prefix instead of being
        /// translated.
        /// </summary>
        private const string TEST_LANGUAGE_NAME = "TEST LANGUAGE";

        private const string LANGUAGE_DICTIONARY_KEY = "TRANSLATION_DATA";
        private static object lockObject = new Object();

        /// <summary>
        /// Sends one text to the translation service for the current user; blank text is ignored,
        /// and failures are logged and swallowed.
        /// </summary>
        private static void AddTranslation(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            try
            {
                TranslationServiceClient translationService = new TranslationServiceClient();
                translationService.NeedsTranslation(UserContextHolder.GetCurrentUserContext(), new string[] { text });
            }
            catch (Exception e)
            {
                log.LogError("AddTranslation", e);
            }
        }
        public static string GetTranslation(string text)
        {
            // Null and empty text are returned as given, and whitespace-only text later skips
            // translation and is returned unchanged.
            if (string.IsNullOrEmpty(text)) return text;

            var account = UserSpecificCache.GetCurrentAccount();
            string portalLanguage = account.LanguageName;
            if (string.IsNullOrEmpty(portalLanguage))
                portalLanguage = ServerCache.GetPortalSettings()?.DefaultLanguage;

            if (!string.IsNullOrEmpty(portalLanguage) && !string.IsNullOrWhiteSpace(text))
            {
                if (portalLanguage == TEST_LANGUAGE_NAME)
                    return "**" + text;

                Dictionary<string, TranslationData> translations = GetLanguageTranslationData(portalLanguage);
                // The per-language dictionary is shared across callers through the instance cache,
                // so every read and write of it happens under a lock on the dictionary itself.
                if (translations != null) lock (translations)
                {
                    if (!translations.ContainsKey(text))
                    {
                        TranslationServiceClient translationService = new TranslationServiceClient();
                        translationService.AddTextsToTranslationList(text);
                        // The placeholder has no TranslatedString, so this text is returned
                        // untranslated until the language is cleared and reloaded.
                        translations.Add(text, new TranslationData() { FromString = text });
                    }
                    else
                    {
                        TranslationData data = translations[text];
                        // An entry whose translation is blank falls through and returns the
                        // original text.
                        if (data != null && !string.IsNullOrWhiteSpace(data.TranslatedString))
                            return data.TranslatedString;
                    }
                }
            }

            return text;
        }

        private static Dictionary<string, TranslationData> GetLanguageTranslationData(string language)
        {
            if (string.IsNullOrEmpty(language))
                return null;

            var languageDictionary = GetLanguageDictionary();

            if(languageDictionary.ContainsKey(language))
                return languageDictionary[language];

            // The key is checked again under the lock so that only one caller loads a language;
            // threads that were waiting reuse the dictionary it stored.
            lock (lockObject)
            {
                if (languageDictionary.ContainsKey(language))
                    return languageDictionary[language];

                TranslationServiceClient translationService = new TranslationServiceClient();
                TranslationData[] translations = translationService.GetMyTranslations(UserContextHolder.GetCurrentUserContext());
                Dictionary<string, TranslationData> translationDictionary =
                    translations
                    .GroupBy(p => p.FromString, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
                languageDictionary.Add(language, translationDictionary);
                return translationDictionary;
            }
        }

        static SyncDictionary<string, Dictionary<string, TranslationData>> GetLanguageDictionary()
        {
            var cache = ServerCache.GetInstanceCache();
            // The shared language dictionary is created on first use and then reused for all
            // languages.
            if (!cache.ContainsKey(LANGUAGE_DICTIONARY_KEY))
            {
                cache.Add(LANGUAGE_DICTIONARY_KEY, new SyncDictionary<string, Dictionary<string, TranslationData>>());
            }
            return cache[LANGUAGE_DICTIONARY_KEY];
        }

        internal static void ClearlanguageList(string language)
        {
            if (string.IsNullOrEmpty(language))
                return;

            if (GetLanguageDictionary().ContainsKey(language))
            {
                // After removal, the next GetTranslation call for this language loads fresh data
                // from the service.
                GetLanguageDictionary().Remove(language);
            }
        }
    }
}
