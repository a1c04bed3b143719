/*
 * Registers static methods as HTTP flow steps. GET passes null user name and password to
 * GETWithCredentials, which calls HttpUtilities.GET; the four text methods wrap
 * System.Web.HttpUtility encoding and decoding.
 */
using System.Web;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.Http
{
    [ShapeImageAndColorProvider(null, @"flow step images|integrations.svg")]
    [AutoRegisterMethodsOnClass(true, "Integration", "HTTP")]
    public class HttpSteps
    {
        public static string GET(string uri, bool doNotUseDefaultProxy = false) => GETWithCredentials(uri, null, null, doNotUseDefaultProxy);
        public static string GETWithCredentials(string uri, string userName, [PasswordText] string password, bool doNotUseDefaultProxy = false) => HttpUtilities.GET(uri, userName, password, doNotUseDefaultProxy);

        /// <summary>
        /// HttpUtility.UrlEncode writes spaces as "+", so "a b&amp;c" becomes "a+b%26c";
        /// URLDecodeText reverses this.
        /// </summary>
        public static string URLEncodeText(string TextToEncode) => HttpUtility.UrlEncode(TextToEncode);

        public static string URLDecodeText(string TextToDecode) => HttpUtility.UrlDecode(TextToDecode);

        public static string HTMLEncodeText(string TextToEncode) => HttpUtility.HtmlEncode(TextToEncode);

        public static string HTMLDecodeText(string TextToDecode) => HttpUtility.HtmlDecode(TextToDecode);
    }
}
