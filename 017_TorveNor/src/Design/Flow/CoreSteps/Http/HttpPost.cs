/*
 * Exposes HTTP POST as flow steps registered from the class's static methods. POST passes null
 * user name and password to POSTWithCredentials, which hands every argument to HttpUtilities.POST
 * and returns its string result.
 */
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.Http
{
    [AutoRegisterMethodsOnClass(true, "Integration", "HTTP")]
    public class HttpPost
    {
        [ShapeImageAndColorProvider(null, @"flow step images|POST.svg")]
        public static string POST(string uri, string contents, bool doNotUseDefaultProxy = false) => POSTWithCredentials(uri, contents, null, null, doNotUseDefaultProxy);

        [ShapeImageAndColorProvider(null, @"flow step images|POST_with_credentials.svg")]
        public static string POSTWithCredentials(string uri, string contents, string userName, [PasswordText] string password, bool doNotUseDefaultProxy = false) => HttpUtilities.POST(uri, contents, userName, password, doNotUseDefaultProxy);
    }
}
