/*
 * Turns a server-type setting string into a ServerType value. It tests the text against fixed
 * lists of accepted spellings and throws on anything it does not know.
 */
using System;
using System.Linq;

namespace TorveNor.ServiceLayer
{

    internal class ServerTypeConvertor
    {
        /// <summary>
        /// Three spellings, including "managed" and "standard", all map to Unmanaged.
        /// </summary>
        static string[] UNMANAGED_SYNONYMS = { "unmanaged", "managed", "standard" };

        static string[] HOSTED_SYNONYMS = { "hosted", "multitenant" };

        static string[] DEVELOPMENT_SYNONYMS = { "development" };

        static string[] REPOSITORY_SYNONYMS = { "repository" };

        static string[] PERSONAL_SYNONYMS = { "personal" };

        internal static Utilities.ServerType ConvertFromString(string serverType)
        {
            // A null or empty setting defaults to Unmanaged instead of failing.
            if ( String.IsNullOrEmpty( serverType ) )
                return Utilities.ServerType.Unmanaged;
            else if ( serverType.Equals( "AWSHosted" ) )
                return Utilities.ServerType.AWSHosted;

            else
            {
                // Only "AWSHosted" is matched before lowercasing, so it must match case exactly.
                // An input like "awshosted" falls through to the lists, matches none and throws.
                // All other names match in any case, so "MultiTenant" becomes "multitenant" and
                // returns Hosted.
                var serverTypeLower = serverType.ToLower();

                if ( UNMANAGED_SYNONYMS.Contains( serverTypeLower ) )
                {
                    return Utilities.ServerType.Unmanaged;
                }
                else if ( HOSTED_SYNONYMS.Contains( serverTypeLower ) )
                {
                    return Utilities.ServerType.Hosted;
                }
                else if ( REPOSITORY_SYNONYMS.Contains( serverTypeLower ) )
                {
                    return Utilities.ServerType.Repository;
                }
                else if ( DEVELOPMENT_SYNONYMS.Contains( serverTypeLower ) )
                {
                    return Utilities.ServerType.Development;
                }
                else if ( PERSONAL_SYNONYMS.Contains( serverTypeLower ) )
                {
                    return Utilities.ServerType.Personal;
                }
                else
                {
                    // An unmatched name is not given a default; it throws with the original,
                    // non-lowercased text in the message.
                    throw new LoggedException( "Unknown server type: " + serverType );
                }
            }
        }
    }
}
