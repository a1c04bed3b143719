/*
 * Edits a stored external OData service reference. The constructor checks both ids, then sets a
 * deferred getter that loads the reference by id into an editable info object, and a setter
 * callback that saves the edits. The info object copies the entity's fields in for editing, writes
 * them back on save, and validates the new name first. On save, the callback checks that the
 * record still exists, then either stores the reference or regenerates it, depending on the skip
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [DataContract]
    public class EditExternalODataServiceReferenceAction : EditObjectAction
    {
        private string folderId;
        /// <summary>
        /// Picks Store over ReGenerate in the callback. It is also passed to the info object so
        /// that validation can block renames that would need regeneration.
        /// </summary>
        private bool skipRegen;

        public EditExternalODataServiceReferenceAction(string name, string description, string category, string title, string folderId, string entity_id, bool skipRegen)
            : base(name, description, category, title)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }

            if (string.IsNullOrEmpty(entity_id))
            {
                throw new ArgumentException("entity_id cannot be null nor empty", "entity_id");
            }

            // The lambda captures entity_id, so the fetch runs each time the value is requested,
            // not at construction. A missing record raises EntityNotFoundException there.
            this.getValue =
                () =>
                {
                    var orm = new ORM<ExternalODataServiceReference>();
                    ExternalODataServiceReference service = orm.Fetch(entity_id);
                    if (service == null)
                    {
                        throw new EntityNotFoundException("ExternalODataServiceReference is not found with id = " + entity_id);
                    }

                    return new EditExternalODataServiceRefCreateInfo(service) { SkippingRegen = skipRegen };
                };
            this.setValue = EditExternalODataServiceReferenceCallBack;

            this.folderId = folderId;
            this.skipRegen = skipRegen;
            this.OkActionName = "SAVE EXTERNAL REFERENCE";
            this.CancelActionName = null;
        }


        /// <summary>
        /// The info object holds an entity fetched earlier, so its ID is checked again against
        /// storage before saving, in case the record was removed in between.
        /// </summary>
        private void EditExternalODataServiceReferenceCallBack(AbstractUserContext userContext, object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            else if (!(obj is EditExternalODataServiceRefCreateInfo))
            {
                throw new ArgumentException("obj must be an ExternalODataServiceRefCreateInfo", "obj");
            }
            // Every exception inside this block is rewrapped as a BusinessRuleException that
            // carries the inner message, including the not-found case below. The argument checks
            // above are not wrapped.
            try
            {
                ExternalODataServiceReference service = ((EditExternalODataServiceRefCreateInfo)obj).GetEditedService();
                var orm = new ORM<ExternalODataServiceReference>();
               
                bool exists = orm.Exists(service.ID);
                
                if (!exists)
                {
                    throw new EntityNotFoundException("External OData Service with id = " + service.ID + " is not found");
                }

                // Store only persists the edited fields. ReGenerate runs when the flag is false.
                if (skipRegen) service.Store();
                else service.ReGenerate();
            }
            catch (Exception ex)
            {
                throw new BusinessRuleException(String.Format("The external OData service cannot be automatically generated to be used by the workflow engine.\n Reason: {0}.\n Please contact support or refer to SDK in order to use this service.", ex.Message), ex);
            }
        }

        public class EditExternalODataServiceRefCreateInfo : CreateExternalODataServiceReferenceAction.ExternalODataServiceRefCreateInfo, IValidationSource
        {
            [PropertyHidden]
            public bool SkippingRegen { get; set; }

            /// <summary>
            /// The entity instance fetched by the getter. GetEditedService mutates and returns this
            /// same object.
            /// </summary>
            private ExternalODataServiceReference service;

            /// <summary>
            /// Copies the five editable fields into the inherited properties, so the editor starts
            /// from the stored values.
            /// </summary>
            public EditExternalODataServiceRefCreateInfo(ExternalODataServiceReference obj)
            {
                if (obj == null)
                {
                    throw new ArgumentNullException("ExternalODataServiceReference object");
                }

                service = obj;
                this.Name = service.EntityName;
                this.Url = service.Url;
                this.TokenId = service.TokenId;
                this.ServiceType = service.ServiceType;
                this.AlwaysCrossCompany = service.AlwaysCrossCompany;
            }

            /// <summary>
            /// Writes the same five fields back onto the held entity. Until this runs,
            /// service.EntityName still holds the original name that validation compares against.
            /// </summary>
            public ExternalODataServiceReference GetEditedService()
            {
                service.EntityName = this.Name;
                service.Url = this.Url;
                service.TokenId = this.TokenId;
                service.ServiceType = this.ServiceType;
                service.AlwaysCrossCompany = this.AlwaysCrossCompany;
                return service;
            }

            public override ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();
                // For example, if the stored name is "Orders", Name is "Sales" and SkippingRegen
                // is true, this adds a fatal issue.
                if (SkippingRegen && Name != service.EntityName)
                {
                    issues.Add(new ValidationIssue(this, "Regeneration is required for service name changes", "", BreakLevel.Fatal));
                }
                // The lookup runs only for a non-empty, changed name, so the reference never
                // matches its own unchanged record as a duplicate.
                if (!string.IsNullOrEmpty(this.Name) && Name != service.EntityName)
                {
                    ExternalODataServiceReference existingService =
                        new ORM<ExternalODataServiceReference>()
                        .Fetch(
                        typeof(ExternalODataServiceReference),
                        new WhereCondition[] {new FieldWhereCondition("entity_name", QueryMatchType.Equals, Name)})
                        .Cast<ExternalODataServiceReference>()
                        .FirstOrDefault();

                    if (existingService != null)
                    {
                        issues.Add(new ValidationIssue(this, "An external OData service reference with the same name exists already", string.Format("The name '{0}' is busy", this.Name), BreakLevel.Fatal, "Name"));
                    }
                }
                // If the sanitizer removes any character, the stripped length is shorter than the
                // original. So one disallowed character is enough to raise the issue.
                if (!string.IsNullOrEmpty(Name) && StringUtils.StripInvalidCharactersFromVariableName(Name).Length != Name.Length)
                {
                    issues.Add(new ValidationIssue(null, "You may only use letters and numbers in a service name.", "You may only use letters and numbers in a service name.", BreakLevel.Fatal, "EntityName"));
                }
                return issues.ToArray();
            }
        }
    }
}
