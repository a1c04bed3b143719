using System;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using Microsoft.IdentityModel.Tokens;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Class includes Base64 URL encoding steps
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Text")]
    public class Base64UrlSteps
    {
        /// <summary>
        /// A step that encodes a string to base64URL
        /// </summary>
        /// <returns>The base64URL encoded string</returns>
        public static string Base64UrlEncode(string source)
        {
            // Starts empty so a failed encode returns an empty string rather than throwing into
            // the flow.
            string encodedString = "";

            try
            {
                encodedString = Base64UrlEncoder.Encode(source);
            }
            catch (Exception e)
            {
                // Failures are only logged, so the flow continues with an empty result and cannot
                // tell an error from empty input.
                LogConstants.FLOW_ENGINE.Error(e, "Base64 URL Encode Failed");
            }

            return encodedString;
        }

        /// <summary>
        /// A step that decodes a base64URL encoded string
        /// </summary>
        /// <returns>The decoded string</returns>
        public static string Base64UrlDecode(string source)
        {
            // Starts empty for the same reason: a failed decode yields an empty string.
            string decodedContent = "";

            try
            {
                // Base64Url text uses '-' and '_' in place of '+' and '/' and may omit padding.
                decodedContent = Base64UrlEncoder.Decode(source);
            }
            catch (Exception e)
            {
                LogConstants.FLOW_ENGINE.Error(e, "Base64 Url Decode Failed");
            }

            return decodedContent;

        }
    }

}
