/*
 * Builds an edit action for one stored external service reference. The constructor checks both
 * ids. It wires getValue to load the entity and wrap it in an editable info object, and wires
 * setValue to a callback that writes the edits back and passes the entity to
 * ExternalServiceReferenceService. The nested info class copies entity fields into itself when
 * built, copies them back in GetEtitedService, and reports name and URL problems in
 * GetValidationIssues. The info object keeps the fetched entity, so the saved entity is the same
 * instance that was loaded, changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [DataContract]
    public class EditExternalServiceReferenceAction : EditObjectAction
    {
        private string folderId;
        public EditExternalServiceReferenceAction(string name, string description, string category, string title, string folderId, string entity_id)
            : base(name, description, category, title)
        {
            // Both ids are checked before the delegates are built, so an empty id fails when the
            // action is constructed rather than later when getValue or setValue runs.
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }

            if (String.IsNullOrEmpty(entity_id))
            {
                throw new ArgumentException("entity_id cannot be null nor empty", "entity_id");
            }

            // The delegate captures entity_id and runs a fresh fetch on every call, so each info
            // object starts from the stored state at that moment.
            this.getValue = delegate()
            {
                ORM<TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference> orm =
                    new ORM<TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference>();

                TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference target = orm.Fetch(entity_id, false, false);
                // A missing row becomes an EntityNotFoundException that names the id; passing null
                // on would instead make the info constructor throw a less specific
                // ArgumentNullException.
                if (target == null)
                {
                    throw new EntityNotFoundException("ExternalServiceReference is not found with id = " + entity_id);
                }

                EditExternalServiceRefCreateInfo info = new EditExternalServiceRefCreateInfo(target);

                return info;
            };

            // setValue gets back whatever object the caller supplies; the callback accepts only
            // the info type that getValue produces.
            this.setValue = EditExternalServiceReferenceCallBack;

            this.folderId = folderId;

            OkActionName = "SAVE EXTERNAL REFERENCE";
            CancelActionName = null;
        }

        /// <summary>
        /// The null and type checks sit outside the try, so argument errors reach the caller
        /// unchanged, while everything inside the try is rewrapped.
        /// </summary>
        void EditExternalServiceReferenceCallBack(AbstractUserContext userContext, Object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (!(obj is EditExternalServiceRefCreateInfo))
            {
                throw new ArgumentException("obj must be an ExternalServiceRefCreateInfo", "obj");
            }

            // Any exception from copying the values back or from the service call, of any type, is
            // turned into a BusinessRuleException whose text embeds the inner message and keeps
            // the original as its inner exception.
            try
            {
                EditExternalServiceRefCreateInfo info = (EditExternalServiceRefCreateInfo)obj;
                TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference target = info.GetEtitedService();
                ExternalServiceReferenceService.Instance.EditExternalServiceReference(
                    userContext
                    , target
                );
            }
            catch (Exception e)
            {
                throw new BusinessRuleException(
                    String.Format("The external webservice cannot be automatically" +
                                  " generated to be used by the workflow engine.\n " +
                                  "Reason: {0}.\n " +
                                  "Please contact support or refer to SDK in order to use this webservice.", e.Message), 
                    e);
            }
        }

        /// <summary>
        /// Holds the loaded entity plus an editable copy of its settings; the constructor and
        /// GetEtitedService must stay in step field by field.
        /// </summary>
        public class EditExternalServiceRefCreateInfo : CreateExternalServiceReferenceAction.ExternalServiceRefCreateInfo
        {
            private TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference service;

            public EditExternalServiceRefCreateInfo(TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference obj)
            {
                if (obj == null)
                {
                    throw new ArgumentNullException("ExternalServiceReference object");
                }

                service = obj;
                this.Name = service.EntityName;
                this.Url = service.WsdlUrl;

                // UseAgent is derived rather than stored: an AgentId of null or "" gives false,
                // and any other value gives true.
                this.UseAgent = !String.IsNullOrEmpty(service.AgentId);
                this.AgentId = service.AgentId;

                // These values go into base-class fields directly, but GetEtitedService reads them
                // back through the Endpoint, UseSpecifiedBinding, MexBinding and UnifyNamespaces
                // properties.
                this.useSpecifiedBinding = service.UseSpecifiedBinding;
                this.mexBinding = service.MetaDataBinding;
                this.endPointName = service.EndpointName;
                this.useAuthentication = service.UseAuthentication;
                this.unifyNamespaces = service.UnifyNamespaces;
                this.HttpHeaders = service.HttpHeaders;

                // Without stored credentials, UserName and Password keep whatever the base type
                // starts with; UseAuthentication was copied separately above and does not depend
                // on this check.
                if (service.DefaultCredentials != null)
                {
                    this.UserName = service.DefaultCredentials.UserName;
                    this.Password = service.DefaultCredentials.Password;
                }
            }

            /// <summary>
            /// Writes the edited values onto the held entity and returns that same instance.
            /// </summary>
            public TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference GetEtitedService()
            {
                service.EntityName = this.Name;
                service.WsdlUrl = this.Url;
                // With UseAgent off, the agent is cleared: AgentId "x" and UseAgent false are
                // saved as null.
                service.AgentId = this.UseAgent ? this.AgentId : null;
                service.EndpointName = this.Endpoint;
                service.UseSpecifiedBinding = this.UseSpecifiedBinding;
                service.MetaDataBinding = this.MexBinding;
                service.HttpHeaders = this.HttpHeaders;
                service.UnifyNamespaces = this.UnifyNamespaces;
                
                // The credentials are rebuilt from UserName and Password when authentication is
                // on, and removed when it is off.
                if( !this.UseAuthentication )
                {
                    service.DefaultCredentials = null;
                }
                else
                {
                    service.DefaultCredentials = new Credentials(this.UserName, this.Password);
                }

                return service;
            }

            public override ValidationIssue[] GetValidationIssues()
            {
                // The name is looked up only when it is non-empty and differs from the loaded
                // EntityName, so keeping the current name never matches the record itself; the
                // query returns at most one row with an equal entity_name.
                var baseValidationIssues = new List<ValidationIssue>();

                //validate Name
                if (!String.IsNullOrEmpty(Name) &&
                    (Name != service.EntityName) &&
                     new ORM<TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference>().Fetch(typeof(TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference), new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, Name) }, 1, false, false).Cast<TorveNor.ServiceLayer.Services.ExternalServiceReference.ExternalServiceReference>().FirstOrDefault() != null)
                {
                    baseValidationIssues.Add(new ValidationIssue(this, "The external webservice reference with the same name exists already", "The name '" + Name + "' is busy", BreakLevel.Fatal, "Name"));
                }
                //validate Url
                if (!String.IsNullOrEmpty(Url) && !Uri.IsWellFormedUriString(Url, UriKind.Absolute))
                {
                    // Only absolute URIs pass, so a relative value such as "service.wsdl" is
                    // rejected; an empty Url skips this check.
                    baseValidationIssues.Add(new ValidationIssue(this, "URL is not valid!", "URL is not valid!", BreakLevel.Fatal, "Url"));
                }
                if (!String.IsNullOrEmpty(Name))
                {
                    var strippedName = StringUtils.StripInvalidCharactersFromVariableName(Name);
                    // If stripping removes any character, the length drops, so a single disallowed
                    // character is enough to raise the issue.
                    if (strippedName.Length != Name.Length)
                    {
                        baseValidationIssues.Add(new ValidationIssue(null, "You may only use letters and numbers in a service name.", "You may only use letters and numbers in a service name.", BreakLevel.Fatal, "EntityName"));
                    }
                }

                return baseValidationIssues.ToArray();
            }
        }

    }
}
