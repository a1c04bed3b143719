/*
 * Edits an existing web service reference through a form. getValue loads the stored reference by
 * entity_id and wraps it in EditExternalWebServiceRefCreateInfo, which copies its values into the
 * inherited create-form properties. On OK, the callback has that form write the edited values back
 * onto the same reference object, then hands it to
 * ExternalServiceReferenceService.EditExternalWebServiceReference. The form replaces the inherited
 * validation with its own checks for the WSDL URL, rename collisions, URL format and name
 * characters, and any failure during the edit is rethrown as a BusinessRuleException.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[DataContract]
	public class EditExternalWebServiceReferenceAction : EditObjectAction
	{
		private string folderId;

		public EditExternalWebServiceReferenceAction(string name, string description, string category, string title, string folderId, string entity_id)
			: base(name, description, category, title)
		{
			if (string.IsNullOrEmpty(folderId))
			{
				throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");
			}
			if(string.IsNullOrEmpty(entity_id))
			{
				throw new System.ArgumentException("entity_id cannot be null nor empty", "entity_id");
			}
			// The lookup runs each time the value is fetched, so the form reflects the stored
			// record at that moment; an unknown id raises EntityNotFoundException.
			getValue = delegate()
					{
						ORM<ExternalWebServiceReference> orm = new ORM<ExternalWebServiceReference>();
						ExternalWebServiceReference extService = orm.Fetch(entity_id, false, false);
						if(extService == null)
						{
							throw new EntityNotFoundException("ExternalWebServiceReference is not found with id = " + entity_id);
						}
						return new EditExternalWebServiceRefCreateInfo(extService);
					};
			setValue = EditExternalServiceReferenceCallBack;
			this.folderId = folderId;
			OkActionName = "SAVE EXTERNAL REFERENCE";
			CancelActionName = null;
		}

		/// <summary>
		/// Type checks run outside the try block, so only failures from building or saving the edit
		/// get the business-rule wrapping.
		/// </summary>
		private void EditExternalServiceReferenceCallBack(AbstractUserContext userContext, object obj)
		{
			if (obj == null)
			{
				throw new System.ArgumentNullException("obj");
			}
			if (!(obj is EditExternalWebServiceRefCreateInfo))
			{
				throw new System.ArgumentException("obj must be an ExternalServiceRefCreateInfo", "obj");
			}

			try
			{
				EditExternalWebServiceRefCreateInfo refInfo = obj as EditExternalWebServiceRefCreateInfo;
				// GetEditedWebService changes and returns the fetched reference object itself
				// rather than a new one.
				ExternalServiceReferenceService.Instance.EditExternalWebServiceReference(userContext, refInfo.GetEditedWebService());
			}
			catch (System.Exception ex)
			{
				throw new BusinessRuleException(string.Format("The external webservice cannot be automatically generated to be used by the workflow engine.\n Reason: {0}.\n Please contact support or refer to SDK in order to use this webservice.", ex.Message), ex);
			}
		}

		public class EditExternalWebServiceRefCreateInfo : CreateExternalWebServiceReferenceAction.ExternalWebServiceRefCreateInfo, IValidationSource
		{
			ExternalWebServiceReference webService;

			/// <summary>
			/// SpecifyWsdl is true when a WSDL URL or file exists, but only the one matching
			/// SourceType is loaded; for example, with SourceType File and both set, WsdlUrl
			/// becomes empty and WsdlFile is kept.
			/// </summary>
			public EditExternalWebServiceRefCreateInfo(ExternalWebServiceReference obj)
			{
				if (obj == null)
				{
					throw new System.ArgumentNullException("ExternalWebServiceReference object");
				}

				this.webService = obj;
				this.Name = webService.EntityName;
				this.Url = webService.Url;
				SpecifyWsdl = !string.IsNullOrEmpty(webService.WsdlUrl) || webService.WsdlFile != null;
				WsdlUrl = (webService.SourceType == WsdlSourceType.Url) ? webService.WsdlUrl : string.Empty;
				WsdlFile = (webService.SourceType == WsdlSourceType.File) ? webService.WsdlFile : null;
				if (WsdlFile != null)
				{
					// Wraps the stored WSDL content under the fixed name "File.wsdl" so the form's
					// file field has a value to show.
					WsdlFileData = new FileData("File.wsdl", WsdlFile);
				}
				this.SourceType = webService.SourceType;
				this.UseCredentials = webService.UseCredentials;
				this.UserName = webService.UserName;
				this.Password = webService.Password;
				this.ShareSession = webService.ShareSession;
			}


			/// <summary>
			/// Without SpecifyWsdl the WSDL location comes from the service URL, so a Url ending in
			/// svc.asmx gives svc.asmx?wsdl with SourceType Url; otherwise the field that does not
			/// match SourceType is cleared.
			/// </summary>
			public ExternalWebServiceReference GetEditedWebService()
			{
				this.webService.EntityName = this.Name;
				this.webService.Url = this.Url;
				this.webService.ShareSession = this.ShareSession;
				if (!SpecifyWsdl)
				{
					this.webService.WsdlFile = null;
					this.webService.WsdlUrl = this.Url + "?wsdl";
					this.webService.SourceType = WsdlSourceType.Url;
				}
				else
				{
					this.webService.SourceType = SourceType;
					if (SourceType == WsdlSourceType.Url)
					{
						this.webService.WsdlFile = null;
						this.webService.WsdlUrl = this.WsdlUrl;
					}
					else
					{
						this.webService.WsdlUrl = null;
						this.webService.WsdlFile = this.WsdlFile;
					}
				}
				this.webService.UseCredentials = UseCredentials;
				// Turning credentials off clears the stored user name and password instead of
				// leaving the old ones.
				if (UseCredentials)
				{
					this.webService.Password = this.Password;
					this.webService.UserName = this.UserName;
				}
				else
				{
					this.webService.Password = null;
					this.webService.UserName = null;
				}

				
				return this.webService;
			}

			/// <summary>
			/// Does not call the base rules; each check below adds a fatal issue tied to one
			/// property.
			/// </summary>
			public override ValidationIssue[] GetValidationIssues()
			{
				List<ValidationIssue> issues = new List<ValidationIssue>();

				if (SpecifyWsdl && this.SourceType == WsdlSourceType.Url && string.IsNullOrEmpty(this.WsdlUrl))
				{
					issues.Add(new ValidationIssue(this, "The WSDL URL must be specified", "The WSDL URL is undefined", BreakLevel.Fatal, "WsdlUrl"));
				}

				// Only a changed name is looked up, so keeping the current name does not collide
				// with the record itself; the comparison is an exact, case-sensitive match.
				if (!string.IsNullOrEmpty(this.Name) && this.Name != webService.EntityName
					&& ExternalServiceReferenceService.Instance.GetWebServiceReferenceByName(UserContextHolder.GetCurrent(), this.Name) != null)
				{
					issues.Add(new ValidationIssue(this, "The external webservice reference with the same name exists already", string.Format(@"The name '{0}' is busy", this.Name), BreakLevel.Fatal, "Name"));
				}

				// Only absolute, well-formed URIs pass; a relative path is flagged.
				if(!string.IsNullOrEmpty(Url) && !System.Uri.IsWellFormedUriString(Url, System.UriKind.Absolute))
				{
					issues.Add(new ValidationIssue(this, "URL is not valid!", "URL is not valid!", BreakLevel.Fatal, "Url"));
				}

				if(!string.IsNullOrEmpty(this.Name) && StringUtils.StripInvalidCharactersFromVariableName(this.Name).Length != this.Name.Length)
				{
					issues.Add(new ValidationIssue(null, "You may only use letters and numbers in a service name.", "You may only use letters and numbers in a service name.", BreakLevel.Fatal, "EntityName"));
				}

				return issues.ToArray();
			}
		}
	}
}
