/*
 * Three string constants naming the OAuth base, providers and tokens folders; const values are
 * compiled into calling assemblies.
 */
namespace Decisions.OAuth
{
    public static class OAuthConstants
    {
        public const string OAUTH_BASE_FOLDER = "INTEGRATIONS_OAUTH_MAIN_FOLDER";
        public const string OAUTH_PROVIDERS_FOLDER = "INTEGRATIONS_OAUTH_PROVIDERS_FOLDER";
        public const string OAUTH_TOKENS_FOLDER = "INTEGRATIONS_OAUTH_TOKENS_FOLDER";
        
    }
}
