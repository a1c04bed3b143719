using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps.Json
{
	/// <summary>
	/// Provides configuration options for the different aspects of a JWT:
	/// https://auth0.com/docs/secure/tokens/json-web-tokens/json-web-token-claims
	/// </summary>
	[Writable]
	public class JsonWebToken
	{

		/// <summary>
		/// Issuer of the Jason Web Token to be used.
		/// </summary>
		[WritableValue]
		[PropertyClassification("Issuer (iss)", 10)]
		public string Issuer { get; set; }


		/// <summary>
		/// Subject of the Jason Web Token to be used.
		/// </summary>
		[WritableValue]
		[PropertyClassification("Subject (sub)", 11)]
		public string Subject { get; set; }

		/// <summary>
		/// Audience that the Jason Web Token is intended for.
		/// </summary>
		[WritableValue]
		[PropertyClassification("Audience (aud)", 12)]
		public string Audience { get; set; }

		/// <summary>
		/// Expiration time of the Jason Web Token.
		/// </summary>
		[WritableValue]
		[PropertyClassification("Expiration Time (exp)", 13)]
		public decimal? ExpirationTime { get; set; }

		/// <summary>
		/// The time before which the Jason Web Token must not be accepted for processing.
		/// </summary>
		[WritableValue]
		[PropertyClassification("Not Before (nbf)", 14)]
		public decimal? NotBefore { get; set; }
		/// <summary>
		/// Issued At time of the Jason Web Token.
		/// </summary>
		[WritableValue]
		[PropertyClassification("Issued At (iat)", 15)]
		public decimal? IssuedAt { get; set; }

		/// <summary>
		/// Unique identifier for the Jason Web Token.
		/// </summary>
		[WritableValue]
		[PropertyClassification("JWT ID (jti)", 16)]
		public string JwtId { get; set; }

		/// <summary>
		/// The other claims that are not covered by the registered claim names listed above.
		/// </summary>
		[WritableValue]
		[PropertyClassification("All Other Claims", 20)]
		public DataPair[] OtherClaims { get; set; }

		/// <summary>
		/// The raw JWT claims set, represented as a JSON object (RFC 7519).
		/// </summary>
		[WritableValue]
		[PropertyClassification("Raw JWT Claims Set", 30)]
		public string RawJwtClaimsSet { get; set; }
	}
}
