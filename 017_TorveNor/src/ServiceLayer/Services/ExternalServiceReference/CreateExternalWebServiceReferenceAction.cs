/*
 * Edit action that shows a blank form and, on OK, creates an external web service reference in a
 * fixed folder, generates it and stores it. The constructor wires getValue to build a fresh
 * ExternalWebServiceRefCreateInfo and setValue to the callback. GetValidationIssues reports a
 * missing WSDL source, a name already in use, a URL that is not absolute, and a name with
 * characters outside letters and numbers. Any failure while building, generating or storing is
 * rethrown as BusinessRuleException with the original exception inside.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[DataContract]
	public class CreateExternalWebServiceReferenceAction : EditObjectAction
	{

		/// <summary>
		/// Every reference this action creates goes into this folder. It is set once in the
		/// constructor and is never null or empty.
		/// </summary>
		private string folderId;

		/// <summary>
		/// The folder is required here because every new reference is placed in it; the form starts
		/// empty each time.
		/// </summary>
		public CreateExternalWebServiceReferenceAction (string name, string description, string category, string title, string folderId)
			:base(name, description, category, title)
		{
			if(string.IsNullOrEmpty(folderId))
			{
				throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");
			}
			// A new form object is made on each call, so no values carry over from an earlier use.
			getValue = delegate()
						{
							return new ExternalWebServiceRefCreateInfo();
						};
			setValue = CreateExternalWebServiceReferenceCallBack;
			this.folderId = folderId;
			OkActionName = "SAVE SERVICE REFERENCE";
			CancelActionName = null;
		}

		private void CreateExternalWebServiceReferenceCallBack(AbstractUserContext userContext, object obj)
		{
			// The callback accepts only the form type built by getValue; anything else is rejected
			// before any reference is made.
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (!(obj is ExternalWebServiceRefCreateInfo))
			{
				throw new ArgumentException("obj must be an ExternalWebServiceRefCreateInfo", "obj");
			}

			try
			{
				ExternalWebServiceRefCreateInfo refInfo = (ExternalWebServiceRefCreateInfo)obj;

				// Without a WSDL of its own the service URL with "?wsdl" is read, as the edit form does.
				ExternalWebServiceReference reference;
				// There are three cases. An uploaded file passes its bytes. A specified URL passes
				// WsdlUrl. Otherwise the service URL with "?wsdl" is used, so "svc/api" becomes
				// "svc/api?wsdl".
				if (refInfo.SpecifyWsdl && refInfo.SourceType == WsdlSourceType.File)
					reference = new ExternalWebServiceReference(this.folderId, refInfo.Name, refInfo.WsdlFile, refInfo.Url, refInfo.ShareSession, null);
				else
					reference = new ExternalWebServiceReference(this.folderId, refInfo.Name, refInfo.SpecifyWsdl ? refInfo.WsdlUrl : refInfo.Url + "?wsdl", refInfo.Url, refInfo.ShareSession, null);

				// The credential fields are copied only when UseCredentials is on; otherwise only
				// the flag is set.
				reference.UseCredentials = refInfo.UseCredentials;
				if (refInfo.UseCredentials)
				{
					reference.UserName = refInfo.UserName;
					reference.Password = refInfo.Password;
					reference.DefaultCredentials = new Credentials(refInfo.UserName, refInfo.Password);
				}

				// Generation runs before Store, so a reference that fails to generate is never
				// stored.
				reference.ReGenerate();
				reference.Store();
			}
			catch (Exception ex)
			{
				// Only ex.Message goes into the text; the full exception is kept as the inner
				// exception.
				throw new BusinessRuleException(string.Format("The external webservice cannot be automatically generated to be used by the workflow engine.\n Reason: {0}.\n Please contact support or refer to SDK in order to use this service.", ex.Message), ex);
			}
		}

		/// <summary>
		/// Form model edited by the user. Each visible setter raises PropertyChanged, and
		/// PropertyHiddenByValue hides the WSDL and credential fields unless their switches are on.
		/// </summary>
		[CategoryClassification(0, "External Web Service Reference", "Settings")]
		[ValidationRules]
		public class ExternalWebServiceRefCreateInfo : INotifyPropertyChanged, IValidationSource
		{
			private string name;
			private string url;
			private bool specifyWsdl;
			private WsdlSourceType sourceType;
			private string wsdlUrl;
			private FileData wsdlFileData;
			private bool useCredentials;
			private string userName;
			private string password;
			private bool shareSession;

			[RequiredProperty("Name is required")]
			[PropertyClassification(new string[] { "External Web Service Reference", "Settings" }, 0)]
			public string Name
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
					this.OnPropertyChanged("Name");
				}
			}

			[RequiredProperty("URL is required")]
			[PropertyClassification(1, "URL", "External Web Service Reference", "Settings")]
			public string Url
			{
				get
				{
					return url;
				}
				set
				{
					url = value;
					this.OnPropertyChanged("Url");
				}
			}

			/// <summary>
			/// Off: the WSDL is read from the service URL with "?wsdl".
			/// </summary>
			[PropertyClassification(2, "Specify WSDL", "External Web Service Reference", "Settings")]
			public bool SpecifyWsdl
			{
				get
				{
					return specifyWsdl;
				}
				set
				{
					specifyWsdl = value;
					this.OnPropertyChanged("SpecifyWsdl");
				}
			}

			[PropertyClassification(3, "WSDL Source", "External Web Service Reference", "Settings")]
			[PropertyHiddenByValue("SpecifyWsdl", false, true)]
			public WsdlSourceType SourceType
			{
				get
				{
					return sourceType;
				}
				set
				{
					sourceType = value;
					this.OnPropertyChanged("SourceType");
				}
			}

			[PropertyClassification(4, "WSDL URL", "External Web Service Reference", "Settings")]
			[PropertyHiddenByValue("SpecifyWsdl", false, true)]
			[PropertyHiddenByValue("SourceType", WsdlSourceType.Url, false)]
			public string WsdlUrl
			{
				get
				{
					return wsdlUrl;
				}
				set
				{
					wsdlUrl = value;
					this.OnPropertyChanged("WsdlUrl");
				}
			}

			/// <summary>
			/// The uploaded WSDL file; WsdlFile holds its bytes.
			/// </summary>
			[PropertyClassification(5, "WSDL File", "External Web Service Reference", "Settings")]
			[PropertyHiddenByValue("SpecifyWsdl", false, true)]
			[PropertyHiddenByValue("SourceType", WsdlSourceType.File, false)]
			public FileData WsdlFileData
			{
				get
				{
					return wsdlFileData;
				}
				set
				{
					wsdlFileData = value;
					this.OnPropertyChanged("WsdlFileData");
				}
			}

			[PropertyHidden]
			public byte[] WsdlFile
			{
				// A byte view over WsdlFileData for the reference constructor. Reading returns
				// null when no file is set.
				get
				{
					return wsdlFileData == null ? null : wsdlFileData.Contents;
				}
				set
				{
					// Setting bytes wraps them under the fixed name "File.wsdl" and, unlike the
					// other setters, raises no PropertyChanged.
					wsdlFileData = value == null ? null : new FileData("File.wsdl", value);
				}
			}

			[PropertyClassification(6, "Use Credentials", "External Web Service Reference", "Settings")]
			public bool UseCredentials
			{
				get
				{
					return useCredentials;
				}
				set
				{
					useCredentials = value;
					this.OnPropertyChanged("UseCredentials");
				}
			}

			[PropertyClassification(7, "User Name", "External Web Service Reference", "Settings")]
			[PropertyHiddenByValue("UseCredentials", false, true)]
			public string UserName
			{
				get
				{
					return userName;
				}
				set
				{
					userName = value;
					this.OnPropertyChanged("UserName");
				}
			}

			[PropertyClassification(8, "Password", "External Web Service Reference", "Settings")]
			[PropertyHiddenByValue("UseCredentials", false, true)]
			[PasswordText]
			public string Password
			{
				get
				{
					return password;
				}
				set
				{
					password = value;
					this.OnPropertyChanged("Password");
				}
			}

			[PropertyClassification(9, "Share Session", "External Web Service Reference", "Settings")]
			public bool ShareSession
			{
				get
				{
					return shareSession;
				}
				set
				{
					shareSession = value;
					this.OnPropertyChanged("ShareSession");
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// The setters pass their names explicitly, so CallerMemberName only fills the name
			/// when a caller leaves it out.
			/// </summary>
			protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
			{
				if(this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			/// <summary>
			/// Virtual so the edit form can supply its own checks.
			/// </summary>
			public virtual ValidationIssue[] GetValidationIssues()
			{
				List<ValidationIssue> issues = new List<ValidationIssue>();

				// The WSDL checks run only when SpecifyWsdl is on, so values left in hidden fields
				// are ignored.
				if (SpecifyWsdl && this.SourceType == WsdlSourceType.Url && string.IsNullOrEmpty(this.WsdlUrl))
				{
					issues.Add(new ValidationIssue(this, "The WSDL URL must be specified", "The WSDL URL is undefined", BreakLevel.Fatal, "WsdlUrl"));
				}

				if (SpecifyWsdl && this.SourceType == WsdlSourceType.File && this.WsdlFile == null)
				{
					issues.Add(new ValidationIssue(this, "The WSDL file must be specified", "The WSDL file is undefined", BreakLevel.Fatal, "WsdlFileData"));
				}

				// The name is looked up through ExternalServiceReferenceService under the current
				// user context. Any existing reference with that name is a fatal issue.
				if (!string.IsNullOrEmpty(this.Name) && ExternalServiceReferenceService.Instance.GetWebServiceReferenceByName(UserContextHolder.GetCurrent(), this.Name) != null)
				{
					issues.Add(new ValidationIssue(this, "The external webservice reference with the same name exists already", string.Format(@"The name '{0}' is busy", this.Name), BreakLevel.Fatal, "Name"));
				}

				// An empty URL is left to the RequiredProperty rule. A relative URL such as
				// "api/x" fails this check.
				if(!string.IsNullOrEmpty(Url) && !System.Uri.IsWellFormedUriString(Url, System.UriKind.Absolute))
				{
					issues.Add(new ValidationIssue(this, "URL is not valid!", "URL is not valid!", BreakLevel.Fatal, "Url"));
				}

				// Stripping is compared by length: if StripInvalidCharactersFromVariableName
				// removes any character, the name is shorter and the issue is raised.
				if (!string.IsNullOrEmpty(this.Name) && StringUtils.StripInvalidCharactersFromVariableName(this.Name).Length != this.Name.Length)
				{
					issues.Add(new ValidationIssue(null, "You may only use letters and numbers in a service name.", "You may only use letters and numbers in a service name.", BreakLevel.Fatal, "EntityName"));
				}

				return issues.ToArray();
			}
		}
	}
}
