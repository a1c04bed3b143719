/*
 * Loads text merge definitions from configuration storage and keeps in-progress editing copies
 * keyed by session ID. A load first checks LocalCaches.TextMergeCache. Otherwise it reads the
 * ElementRegistration for the ID and either deserializes its configuration data or creates an
 * empty CellsMerge or TextMerge. It then stamps name and ID from the registration and caches the
 * result. The session half is a static SharedContentCache used by every caller: a merge is
 * registered once per session ID, fetched, replaced or found by instance while editing, and
 * removed with UnregisterTextMerge.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Data.Caching;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage;
using CyroTec.HtmlToOpenXml;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Text.Cells;
using TorveNor.Design.Flow.Service;
using System.Linq;
using TorveNor;

namespace TorveNor.Design.Text
{
    public class TextMergeEngine
    {
        /// <summary>
        /// Static, so one store holds every editing session; each session ID key maps to exactly
        /// one merge instance.
        /// </summary>
        private static SharedContentCache<AbstractTextMerge> sessionCache = new SharedContentCache<AbstractTextMerge>("TextMergeEditCache", true);

        /// <summary>
        /// Typed wrapper over the non-generic loader. A loaded merge of another type raises
        /// InvalidOperationException instead of returning null, so loading a TextMerge ID as
        /// CellsMerge fails loudly. Only a null from the loader gives default(T).
        /// </summary>
        internal static T LoadTextMergeById<T>(string textMergeId, bool returnNewOnEmptyConfiguration, bool useCached = true ) where T : AbstractTextMerge
        {
            AbstractTextMerge result = LoadTextMergeById(textMergeId, returnNewOnEmptyConfiguration, useCached);
            if (result != null)
            {
                if (result is T)
                {
                    return result as T;
                }
                else
                {
                    throw new InvalidOperationException("Wrong textmerge type is loaded by Id: " + textMergeId);
                }
            }
            else
            {
                return default(T);
            }
        }

        internal static AbstractTextMerge LoadTextMergeById(string textMergeId, bool returnNewOnEmptyConfiguration, bool useCached = true)
        {
            // With useCached false the cache is neither read here nor written at the end, so the
            // merge is always rebuilt from storage.
            AbstractTextMerge result =  useCached? LocalCaches.TextMergeCache.Get(textMergeId): null;
            if (result != null)
            {
                return result;
            }
            ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), textMergeId, false);
            // Enumerable.All is true for an empty list, so a registration with no element types
            // counts as not found, as does one whose types are all something other than TextMerge.
            if (registration == null || registration.ElementAttribute.All((ElementType et) => et != ElementType.TextMerge))
            {
                throw new InvalidOperationException("TextMerge not found.");
            }

            if (registration.HasConfiguratonData)
            {
                try
                {
                    // The null check throws inside the try, so it also surfaces as the wrapping
                    // InvalidOperationException, with the LoggedException as the inner exception.
                    result = ObjectGraphSerializer.Deserialize<AbstractTextMerge>(registration.GetData(false), DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                    if (result == null)
                    {
                        throw new LoggedException("Deserialization returned a null object.");
                    }
                }
                catch (Exception exc)
                {
                    throw new InvalidOperationException("Could not deserialize text merge.", exc);
                }
            }
            else
            {
                // Only callers passing returnNewOnEmptyConfiguration get a blank merge for a
                // registration without data; TextMergeService always passes false and so gets the
                // LoggedException.
                if (returnNewOnEmptyConfiguration)
                {
                    // SubElementType "Cell" yields a CellsMerge; any other value, including null,
                    // falls to default and yields a plain TextMerge.
                    switch (registration.SubElementType)
                    {
                        case "Cell":
                            result = new CellsMerge();
                            break;
                        case "Text":
                        default:
                            result = new TextMerge();
                            break;
                    }
                }
                else
                {
                    throw new LoggedException("No Configuration Data For Text Merge");
                }
            }

            // Name and Id always come from the registration and override whatever the deserialized
            // graph carried, whichever branch produced the merge.
            result.Name = registration.Name;
            result.Id = registration.ComponentRegistrationId;

            if (useCached)
            {
                // Stored under the requested ID, so later cached loads of that ID return it
                // directly without reading storage.
                LocalCaches.TextMergeCache.Put(textMergeId, result);
            }
            return result;
        }

        #region Cache
        /// <summary>
        /// Rejects a null or empty session ID, a null merge and an ID already in use, so
        /// registering never replaces another session's merge; UpdateTextMergeInSession is the way
        /// to swap the instance.
        /// </summary>
        internal static void RegisterTextMerge(string sessionId, AbstractTextMerge textMerge)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }
            if (textMerge == null)
            {
                throw new ArgumentNullException("textMerge");
            }

            if (sessionCache.ContainsKey(sessionId))
            {
                throw new ArgumentException("Session ID already registered.", "sessionId");
            }
            sessionCache.Add(sessionId, textMerge);
        }

        /// <summary>
        /// Lenient counterpart of RegisterTextMerge: an empty or unknown ID returns null instead of
        /// throwing, otherwise the merge is removed and handed back.
        /// </summary>
        internal static AbstractTextMerge UnregisterTextMerge(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }
            if (!sessionCache.ContainsKey(sessionId))
            {
                return null;
            }
            AbstractTextMerge result = sessionCache[sessionId];
            sessionCache.Remove(sessionId);
            return result;
        }

        /// <summary>
        /// Strict lookup: an empty ID throws ArgumentNullException and an unknown one
        /// InvalidOperationException, so any returned value comes from a registered session.
        /// </summary>
        internal static AbstractTextMerge GetTextMergeFromSession(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }

            if (!sessionCache.ContainsKey(sessionId))
            {
                throw new InvalidOperationException("TextMerge editing session not found.");
            }
            return sessionCache[sessionId];
        }

        internal static T GetTextMergeFromSession<T>(string sessionId) where T : AbstractTextMerge
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException("sessionId");
            }

            if (!sessionCache.ContainsKey(sessionId))
            {
                throw new InvalidOperationException("TextMerge editing session not found.");
            }

            AbstractTextMerge result = sessionCache[sessionId];
            // Throws when the session holds a different merge type, for example a CellsMerge
            // requested as TextMerge.
            if ((result is T) == false)
            {
                throw new InvalidOperationException(String.Format("{0} is not registered in session: ", typeof(T).FullName));
            }
            return result as T;
        }

        /// <summary>
        /// Linear scan over all sessions for the first entry whose value is == to the given merge;
        /// returns string.Empty, not null, when none matches.
        /// </summary>
        internal static string GetSessionIdForTextMerge(TextMerge textMerge)
        {
            bool found = false;
            string sessionId = null;
            foreach (KeyValuePair<string, AbstractTextMerge> pair in sessionCache)
            {
                if (pair.Value == textMerge)
                {
                    sessionId = pair.Key;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return string.Empty;
            }

            return sessionId;
        }

        /// <summary>
        /// Same search as GetSessionIdForTextMerge but accepts any AbstractTextMerge and reports
        /// success separately; sessionId stays empty when it returns false.
        /// </summary>
        internal static bool TryToGetTextMergeSessionId(AbstractTextMerge textMerge, out string sessionId)
        {
            sessionId = String.Empty;
            foreach (var session in sessionCache)
            {
                if(session.Value == textMerge)
                {
                    sessionId = session.Key;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Plain indexer access without the argument and existence checks of
        /// GetTextMergeFromSession; SessionExists can be called first.
        /// </summary>
        internal static AbstractTextMerge GetBySession(string sessionId)
        {
            return sessionCache[sessionId];
        }

        internal static bool SessionExists(string sessionId)
        {
            return sessionCache.ContainsKey(sessionId);
        }

        /// <summary>
        /// Replaces the stored merge for a session through the indexer, without the null and
        /// duplicate checks that RegisterTextMerge applies.
        /// </summary>
        internal static void UpdateTextMergeInSession(string sessionId, AbstractTextMerge textMergeInfo)
        {
            sessionCache[sessionId] = textMergeInfo;
        }

        #endregion
    }
}
