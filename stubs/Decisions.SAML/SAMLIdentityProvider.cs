// Stand-in for the Decisions.SAML module's identity provider entry, its certificate and the enums
// of its settings: the values a SAML sign-in against one identity provider is made with.
using System.Runtime.Serialization;

namespace Decisions.SAML
{
	[DataContract]
	public class SAMLIdentityProvider
	{
		[DataMember] public string Name { get; set; }
		[DataMember] public SAMLMetadataDocumentPreference MetadataPreference { get; set; }
		[DataMember] public bool RefreshMetadataIfCertsFail { get; set; }
		[DataMember] public string MetadataUrl { get; set; }
		[DataMember] public string LoginUrl { get; set; }
		[DataMember] public string LogoutUrl { get; set; }
		[DataMember] public X509Cert[] Certificates { get; set; }
		[DataMember] public string IdpIssuer { get; set; }
		[DataMember] public bool SignLogouts { get; set; }
		[DataMember] public string PfxFilename { get; set; }
		[DataMember] public string PfxPassword { get; set; }
		[DataMember] public string Issuer { get; set; }
		[DataMember] public SAMLNameIDFormat NameIdFormat { get; set; }
		[DataMember] public string UserIDAttributeName { get; set; }
		[DataMember] public bool IgnoreDateConditions { get; set; }
		[DataMember] public ProcessFlowType ProcessFlowType { get; set; }
		[DataMember] public string NoUserFlowId { get; set; }
		[DataMember] public bool ReTryLoginAfterFlow { get; set; }
	}

	/// <summary>An identity provider's signing certificate (PEM or base64 text).</summary>
	[DataContract]
	public class X509Cert
	{
		[DataMember] public string Certificate { get; set; }
	}

	public enum SAMLMetadataDocumentPreference
	{
		NoMetadata,
		Preferred
	}

	public enum SAMLNameIDFormat
	{
		EmailAddress,
		Unspecified
	}

	/// <summary>What a sign-in of a user the platform does not know does.</summary>
	public enum ProcessFlowType
	{
		DefaultDenyAccess,
		Flow
	}
}
