// Stand-in for the Decisions.SAML module's settings record: SAML sign-in on or off, the primary
// identity provider's name, request logging and the identity provider entries, stored as one
// module settings row (ModuleSettingsAccessor<SAMLSettings>).
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;

namespace Decisions.SAML
{
	[ORMEntity]
	[DataContract]
	[Writable]
	public class SAMLSettings : AbstractModuleSettings
	{
		[ORMField]
		[WritableValue]
		bool enabled;

		[ORMField]
		[WritableValue]
		string primaryIdentityProviderName;

		[ORMField]
		[WritableValue]
		bool logSAML;

		[ORMField(typeof(ORMXmlSerializedFieldConverter))]
		[WritableValue]
		SAMLIdentityProvider[] identityProviders;

		public SAMLSettings()
		{
			EntityName = "SAML Settings";
		}

		[DataMember]
		public bool Enabled { get { return enabled; } set { enabled = value; } }

		[DataMember]
		public string PrimaryIdentityProviderName { get { return primaryIdentityProviderName; } set { primaryIdentityProviderName = value; } }

		[DataMember]
		public bool LogSAML { get { return logSAML; } set { logSAML = value; } }

		[DataMember]
		public SAMLIdentityProvider[] IdentityProviders { get { return identityProviders; } set { identityProviders = value; } }
	}
}
