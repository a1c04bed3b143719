/*
 * Shows an edit form for a new OData service reference and, on OK, builds and regenerates that
 * reference in a given folder. The constructor sets getValue to return a blank
 * ExternalODataServiceRefCreateInfo and setValue to the callback, which turns the filled form into
 * an ExternalODataServiceReference. The nested form class raises PropertyChanged from each setter
 * and reports duplicate or badly formed names as validation issues. Any failure while building or
 * regenerating is rethrown as a BusinessRuleException that carries the original message.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[DataContract]
	public class CreateExternalODataServiceReferenceAction : EditObjectAction
	{

		/// <summary>
		/// Folder that receives the new reference; the constructor requires it to be non-empty.
		/// </summary>
		private string folderId;

		public CreateExternalODataServiceReferenceAction (string name, string description, string category, string title, string folderId)
			:base(name, description, category, title)
		{
			if(string.IsNullOrEmpty(folderId))
			{
				throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");
			}
			// Each fetch of the value yields a new empty form, so entered data does not carry over
			// between openings.
			getValue = delegate()
						{
							return new ExternalODataServiceRefCreateInfo();
						};
			setValue = CreateExternalODataServiceReferenceCallBack;
			this.folderId = folderId;
			OkActionName = "SAVE SERVICE REFERENCE";
			CancelActionName = null;
		}

		/// <summary>
		/// Null or wrongly typed input is rejected before the try block, so those argument
		/// exceptions reach the caller unwrapped.
		/// </summary>
		private void CreateExternalODataServiceReferenceCallBack(AbstractUserContext userContext, object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (!(obj is ExternalODataServiceRefCreateInfo))
			{
				throw new ArgumentException("obj must be an ExternalODataServiceRefCreateInfo", "obj");
			}

			try
			{
				ExternalODataServiceRefCreateInfo refInfo = (ExternalODataServiceRefCreateInfo)obj;
				
				ExternalODataServiceReference reference = new ExternalODataServiceReference() {
					EntityName = refInfo.Name,
					Url = refInfo.Url,
					EntityFolderID = this.folderId,
					TokenId = refInfo.TokenId,
					ServiceType = refInfo.ServiceType,
					AlwaysCrossCompany = refInfo.AlwaysCrossCompany,
				};

				// ReGenerate is the only call made on the new reference here; an exception from it
				// or from the property copy above is wrapped below.
				reference.ReGenerate();
			}
			catch (Exception ex)
			{
				// The inner exception is kept, and its message is embedded in the text shown to
				// the user.
				throw new BusinessRuleException(string.Format("The external OData service cannot be automatically generated to be used by the workflow engine.\n Reason: {0}.\n Please contact support or refer to SDK in order to use this service.", ex.Message), ex);
			}
		}

		[CategoryClassification(0, "External OData Service Reference", "Settings")]
		[CategoryClassification(1, "External OData Service Reference", "Dynamics AX Settings")]
		[ValidationRules]
		public class ExternalODataServiceRefCreateInfo : INotifyPropertyChanged, IValidationSource
		{
			private string name;
			private string url;
			private string tokenId;
			private ODataServiceType serviceType;
			private bool alwaysCrossCompany;

			[RequiredProperty("Name is required")]
			[PropertyClassification(new string[] { "External OData Service Reference", "Settings" }, 0)]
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
			[PropertyClassification(1, "URL", "External OData Service Reference", "Settings")]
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

			[PropertyClassification(2, "OAuth Token", "External OData Service Reference", "Settings")]
			[TokenPicker]
			public string TokenId
			{
				get
				{
					return tokenId;
				}
				set
				{
					tokenId = value;
					this.OnPropertyChanged("TokenId");
				}
			}

			/// <summary>
			/// Determines the type of OData service to check whether this service uses special extensions
			/// </summary>
			[PropertyClassification(3, "Service Type", "External OData Service Reference", "Settings")]
			public ODataServiceType ServiceType
			{
				get
				{
					return this.serviceType;
				}
				set
				{
					this.serviceType = value;
					this.OnPropertyChanged("ServiceType");
				}
			}

			/// <summary>
			/// Specifies whether all requests to a Dynamics AX service are always cross-company
			/// </summary>
			[PropertyClassification(0, "Always Make Cross-Company Requests", "External OData Service Reference", "Dynamics AX Settings")]
			[PropertyHiddenByValue("ServiceType", ODataServiceType.DynamicsAX, false)]
			public bool AlwaysCrossCompany
			{
				get
				{
					return this.alwaysCrossCompany;
				}
				set
				{
					this.alwaysCrossCompany = value;
					this.OnPropertyChanged("AlwaysCrossCompany");
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// CallerMemberName lets callers omit the name, though each setter here passes it
			/// explicitly; the null check means having no subscribers is fine.
			/// </summary>
			protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
			{
				if(this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			/// <summary>
			/// Returns an empty array when nothing is wrong; both checks skip a null or empty Name,
			/// leaving that case to the RequiredProperty attribute.
			/// </summary>
			public virtual ValidationIssue[] GetValidationIssues()
			{
				List<ValidationIssue> issues = new List<ValidationIssue>();

				// Queries stored references whose entity_name equals Name, asking for at most one
				// row; any match is a fatal issue on Name.
				if(!string.IsNullOrEmpty(this.Name) && new ORM<ExternalODataServiceReference>().Fetch(typeof(ExternalODataServiceReference), new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, this.Name) }, 1, false, false).Cast<ExternalODataServiceReference>().FirstOrDefault() != null)
				{
					issues.Add(new ValidationIssue(this, "An external OData service reference with the same name exists already", string.Format("The name '{0}' is busy", this.Name), BreakLevel.Fatal, "Name"));
				}

				// A name fails when stripping shortens it; for example, if one character is
				// stripped from a 10-character name, lengths 9 and 10 differ and the issue is
				// added.
				if (!string.IsNullOrEmpty(this.Name) && StringUtils.StripInvalidCharactersFromVariableName(this.Name).Length != this.Name.Length)
				{
					issues.Add(new ValidationIssue(null, "You may only use letters and numbers in a service name.", "You may only use letters and numbers in a service name.", BreakLevel.Fatal, "EntityName"));
				}

				return issues.ToArray();
			}
		}
	}
}
