/*
 * Holds a serializable tree-node base, license data contracts, and the process-wide license policy
 * registry. LicensePolicyRegistry keeps one policy for the whole process. The first
 * SetLicensePolicy call wins; GetLicensePolicy creates a started DefaultLicensePolicy if no policy
 * has been set. A plugin that does not implement ILicensePolicy is wrapped in LicensePolicyHolder,
 * which calls the plugin's methods by name through reflection. InitLicensePolicy calls OnStart on
 * whichever policy is registered.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.LicensingCore;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using Logging = TorveNor.ServiceLayer.Services.Logging;
using TorveNor.Data.Utilities;

namespace TorveNor
{
	#region AbstractTreeNode
	/// <summary>
	/// Data-contract tree node; subclasses supply Children and Parent, and Path and HasChildren are
	/// derived from them.
	/// </summary>
	[DataContract]
	public abstract class AbstractTreeNode
	{
		#region Private fields
		private string name;
		private object tag;
		private string instanceId;
		private bool isSelected;
		private bool isExpanded;
		#endregion

		#region Public Methods

		#region Children
		[DataMember]
		public abstract AbstractTreeNode[] Children { get; set; }
		#endregion

		#region Parent
		[DataMember]
		public abstract AbstractTreeNode Parent { get; set; }
		#endregion

		#region Name
		[DataMember]
		public string Name { get { return name; } internal set { } }
		#endregion

		#region InstanceId
		[DataMember]
		public string InstanceId
		{
			get { return instanceId; }
			set { instanceId = value; }
		}
		#endregion

		#region IsExpanded
		[DataMember]
		public bool IsExpanded
		{
			get { return isExpanded; }
			set { isExpanded = value; }
		}
		#endregion

		#region IsSelected
		[DataMember]
		public bool IsSelected
		{
			get { return isSelected; }
			set { isSelected = value; }
		}
		#endregion

		#region HasChildren
		/// <summary>
		/// False for both a null and an empty Children array.
		/// </summary>
		[DataMember]
		public bool HasChildren { get { return Children != null && Children.Length > 0; } internal set { } }
		#endregion

		#region Path
		/// <summary>
		/// Built recursively from the root with backslash separators; for example, a node "Child"
		/// under root "Root" yields "Root\Child".
		/// </summary>
		[DataMember]
		public string Path { get { if (Parent == null) return name; return Parent.Path + @"\" + name; } internal set { } }
		#endregion
		#endregion
	}
	#endregion

	#region LicenseData
	/// <summary>
	/// License payload that can be serialized with both the binary and the data-contract
	/// serializers.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "")]
	class LicenseData
	{
		ProductFamily _productFamily;
		[DataMember]
		public int AllowedProcessorCores { get; set; }
		[DataMember]
		public DateTime? ExpirationDate { get; set; }
		[DataMember]
		public String MachineKey { get; set; }
		[DataMember]
		public DateTime? IssuedOnDate { get; set; }
		[DataMember]
		public bool DevelopmentServer { get; set; }
		[DataMember]
		public bool AllowModulesInstallation { get; set; }
		[DataMember]
		public bool AllowADLDAPSupport { get; set; }
		[DataMember]
		public bool AllowAdvancedAdminTools { get; set; }
		[DataMember]
		public bool AllowMobile { get; set; }
		[DataMember]
		public bool AllowTablet { get; set; }
		[DataMember]
		public bool AllowAgent { get; set; }
		[DataMember]
		public ModuleLicenseDetail[] ModuleLicenses { get; set; }
		[DataMember]
		public ProductFamily ProductFamily
		{
			// Writes the mapped value back into the field, so after the first read the legacy
			// family is replaced for good.
			get
			{
				if (_productFamily == ProductFamily.Decisions) _productFamily = ProductFamily.StandardProduction; // convert old families to standard
				if (_productFamily == ProductFamily.HL7Flow) _productFamily = ProductFamily.StandardProduction;
				if (_productFamily == ProductFamily.UnlimitedDevelopmentServer) _productFamily = ProductFamily.UnlimitedDevelopment; // convert old system
				return _productFamily;
			}
			set { _productFamily = value; }
		}
		[DataMember]
		public bool ExecutionOnly { get; set; }
		[DataMember]
		public bool MultiTenantAllowed { get; set; }
		
		[DataMember]
		public String UniqueLicenseKey { get; set; }
		public bool IsProductionLicense()
		{
			return _productFamily == ProductFamily.Enterprise || _productFamily == ProductFamily.StandardProduction;
		}
		#region IsExpired
		/// <summary>
		/// A null expiration date never expires; otherwise the local current time is compared
		/// against it.
		/// </summary>
		public bool IsExpired()
		{
			if (ExpirationDate == null)
				return false;
			return DateTime.Now > ExpirationDate;
		}
		#endregion
	}
	#endregion
	#region ModuleLicenseDetail
	[DataContract(Namespace = "")]
	public class ModuleLicenseDetail
	{
		#region ModuleName
		[DataMember]
		public string ModuleName { get; set; }
		#endregion

		#region LicenseData
		[DataMember]
		public string LicenseData { get; set; }
		#endregion

		#region UserLimit
		[DataMember]
		public int UserLimit { get; set; }
		#endregion

		#region TransactionLimit
		[DataMember]
		public int TransactionLimit { get; set; }
		#endregion

		public ModuleLicenseDetail()
		{
		}
	}
	#endregion
	#region LicensePolicyRegistry
	/// <summary>
	/// Static holder for the single active license policy; the private constructor prevents
	/// instances.
	/// </summary>
	public class LicensePolicyRegistry
	{
		private static ILicensePolicy REGISTERED_POLICY;
		private static LicensePolicyHolder POLICY_HOLDER;

		private LicensePolicyRegistry()
		{

		}

		/// <summary>
		/// Calls OnStart on the fallback before registering it, so when InitLicensePolicy runs
		/// afterwards, the fallback's OnStart runs twice.
		/// </summary>
		public static ILicensePolicy GetLicensePolicy()
		{
			if (REGISTERED_POLICY == null)
			{
				DefaultLicensePolicy fallback = new DefaultLicensePolicy();
				fallback.OnStart();
				SetLicensePolicy(fallback);
			}
			return REGISTERED_POLICY;
		}

		/// <summary>
		/// Once a policy is set, later calls are ignored without notice, including their
		/// Personal-mode settings change.
		/// </summary>
		public static void SetLicensePolicy(object newPolicy)
		{
			if (REGISTERED_POLICY == null) // Only allow initializing once
			{
				if (typeof(ILicensePolicy).IsAssignableFrom(newPolicy.GetType()))
				{
					REGISTERED_POLICY = (ILicensePolicy)newPolicy;
				}
				else
				{
					// Type.GetMethod returns null for a missing name and throws if a name is
					// overloaded. A missing method only fails later, when its wrapper in
					// LicensePolicyHolder is called.
					Type type = newPolicy.GetType();
					MethodInfo onStart = type.GetMethod("OnStart");
					MethodInfo onUserLogin = type.GetMethod("OnUserLogin");
					MethodInfo onModuleInstall = type.GetMethod("OnModuleInstall");
					MethodInfo isAllowed = type.GetMethod("IsAllowed");
					MethodInfo getExpirationDate = type.GetMethod("GetExpirationDate");
					MethodInfo getCIData = type.GetMethod("GetCIData");
					MethodInfo getProductFamily = type.GetMethod("GetProductFamily");
					MethodInfo releaseMethod = type.GetMethod("ReleaseLicense");
					POLICY_HOLDER = new LicensePolicyHolder(newPolicy, onStart, onUserLogin, onModuleInstall, isAllowed, getExpirationDate, getCIData, getProductFamily, releaseMethod);
					REGISTERED_POLICY = POLICY_HOLDER;
				}

				// A Personal license switches the saved server settings to ServerType "Personal"
				// when the policy is registered.
				if (REGISTERED_POLICY.GetProductFamily() == ProductFamily.Personal)
				{
					Settings settings = TorveNor.ServiceLayer.Settings.GetSettings();
					settings.ServerType = "Personal";
					Settings.SaveSettings();
				}
			}
		}
	}
	#endregion
	public class InitLicensePolicy : IInitializable
	{
		/// <summary>
		/// Registered as an initializer so that the active policy is started.
		/// </summary>
		public void Initialize()
		{
			LicensePolicyRegistry.GetLicensePolicy().OnStart();
		}
	}

	#region LicensePolicyHolder
	/// <summary>
	/// Adapter that forwards each ILicensePolicy call to the wrapped plugin by reflection, casting
	/// each result to the interface's return type.
	/// </summary>
	class LicensePolicyHolder : ILicensePolicy
	{
		/// <summary>
		/// These fields are static, so every instance forwards to the plugin and methods of the
		/// most recently constructed holder.
		/// </summary>
		private static object baseLicenseObject;
		private static MethodInfo onStartMethod;
		private static MethodInfo onUserLogin;
		private static MethodInfo onModuleInstall;
		private static MethodInfo isAllowed;
		private static MethodInfo getExpirationDate;
		private static MethodInfo getCIData;
		private static MethodInfo getProductFamilyMethod;
		private static MethodInfo intReleaseMethod;

		public LicensePolicyHolder(object licensePlugin, MethodInfo onStart, MethodInfo onUserSignin, MethodInfo onModuleInst, MethodInfo actionIsAllowed, MethodInfo getExpirationDateMethod, MethodInfo getCIDataMethod, MethodInfo getProductFamily, MethodInfo releaseMethod)
		{
			baseLicenseObject = licensePlugin;
			onStartMethod = onStart;
			onUserLogin = onUserSignin;
			onModuleInstall = onModuleInst;
			isAllowed = actionIsAllowed;
			getExpirationDate = getExpirationDateMethod;
			getCIData = getCIDataMethod;
			getProductFamilyMethod = getProductFamily;
			intReleaseMethod = releaseMethod;
		}

		public void OnStart()
		{
			onStartMethod.Invoke(baseLicenseObject, null);
		}

		public void OnUserLogin(String accountId)
		{
			onUserLogin.Invoke(baseLicenseObject, new object[] { accountId });
		}

		public void OnModuleInstall(string moduleName, string serviceAssemblyDirectory)
		{
			onModuleInstall.Invoke(baseLicenseObject, new object[] { moduleName, serviceAssemblyDirectory });
		}

		/// <summary>
		/// The plugin receives the enum member's name as a string, not the enum value, and must
		/// return a bool.
		/// </summary>
		public bool IsAllowed(LicenseActions action)
		{
			return (bool) isAllowed.Invoke(baseLicenseObject, new object[] { Enum.GetName(typeof(LicenseActions), action) });
		}

		public DateTime? GetExpirationDate()
		{
			return (DateTime?) getExpirationDate.Invoke(baseLicenseObject, null);
		}

		public byte[] GetCIData()
		{
			return (byte[]) getCIData.Invoke(baseLicenseObject, null);
		}
		public ProductFamily GetProductFamily()
		{
			return (ProductFamily) getProductFamilyMethod.Invoke(baseLicenseObject, null);
		}

		/// <summary>
		/// Prints "Never" when the plugin reports no expiration date.
		/// </summary>
		public override string ToString()
		{
			if (baseLicenseObject != null)
			{
				DateTime? expire = GetExpirationDate();
				return
					$"Expires: {(expire.HasValue ? expire.Value.ToShortDateString() : "Never")}, Product Family: {GetProductFamily()}, Type: {baseLicenseObject.GetType()}";
			}
			else
			{
				return "No License Information Found";
			}
		}

		public void ReleaseLicense()
		{
			intReleaseMethod.Invoke(baseLicenseObject, null);
		}
	}
	#endregion
}
