/*
 * Authentication modes for an HTTP client: normal, Windows or Basic.
 */
namespace TorveNor.Utilities.Data
{
    public enum HttpClientAuthType
    {
        Normal,
        Windows,
        Basic
    }
}
