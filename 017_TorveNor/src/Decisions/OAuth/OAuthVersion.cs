/*
 * Two OAuth versions; OAuth1x is 0, the default value.
 */
namespace Decisions.OAuth
{
    public enum OAuthVersion
    {
        OAuth1x,
        OAuth2
    }
}
