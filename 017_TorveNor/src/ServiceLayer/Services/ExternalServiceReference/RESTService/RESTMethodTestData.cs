/*
 * Carries the inputs for a test call to a REST method. Class-level attributes declare three
 * ordered categories, and each visible property is given an order, a label and one of those
 * categories. The hidden Get flags are referenced by name from the attributes on the credential,
 * token, file and multipart inputs, which ties each optional input to its own flag.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    /// <summary>
    /// Each category name here must match the strings used in the property attributes below.
    /// </summary>
    [CategoryClassification(0, new[] { "Authentication" })]
    [CategoryClassification(1, new[] { "Values" })]
    [CategoryClassification(2, new[] { "Settings" })]
    public class RESTMethodTestData
    {
        [PropertyHidden]
        public string RESTMethodId { get; set; }

        [PropertyClassification(0, "Timeout (ms)", new[] { "Settings" })]
        public int Timeout { get; set; }

        [PropertyHidden]
        public bool GetBasicAuth { get; set; }

        // The link to its flag goes through nameof, so renaming GetBasicAuth updates these
        // references rather than breaking them silently.
        [PropertyClassification(1, "Username", new[] { "Authentication" })]
        [BooleanPropertyHidden(nameof(GetBasicAuth), false)]
        public string Username { get; set; }

        [PropertyClassification(2, "Password", new[] {"Authentication"})]
        [PasswordText]
        [BooleanPropertyHidden(nameof(GetBasicAuth), false)]
        public string Password { get; set; }

        [PropertyHidden]
        public bool GetOAuthToken { get; set; }

        [PropertyClassification(2, "OAuth Token", new[] {"Authentication"})]
        [BooleanPropertyHidden(nameof(GetOAuthToken), false)]
        [TokenPicker]
        public string OAuthToken { get; set; }

        [PropertyHidden]
        public bool GetFile { get; set; }

        [PropertyClassification(3, "Request Body Binary Data", new [] { "Values"})]
        [BooleanPropertyHidden(nameof(GetFile), false)]
        public FileData File { get; set; }

        // File and MultiPartFormData each have a separate flag, so this class itself does not stop
        // both from being set at once.
        [PropertyHidden]
        public bool GetMultiPartFormData { get; set; }

        [PropertyClassification(4, "Multipart Form Data", new [] { "Values"})]
        [BooleanPropertyHidden(nameof(GetMultiPartFormData), false)]
        public MultiPartFormDataPart[] MultiPartFormData { get; set; }
    }
}
