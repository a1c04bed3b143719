/*
 * Action that creates a new designer element of one element type from a declared interface used as
 * a design pattern, then opens that element's designer. The constructor checks the element type
 * and fills display data (name, category, order). It also computes a suggested element name for
 * the target folder and keeps the interface, type and folder for later. GetValidationIssues checks
 * the name the user enters, and Process creates the element under that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.DesignPattern
{
    [DataContract]
    public class CreateFromDesignPatternAction : BaseActionType
    {
        /// <summary>
        /// These fields carry no DataMember, unlike SuggestionName and EntityName, so only the two
        /// properties are part of the data contract.
        /// </summary>
        private DeclaredInterface declaredInterface;
        private Folder folder;
        private ElementType elementType;

        [DataMember]
        public string SuggestionName { get; set; }

        [DataMember]
        public string EntityName { get; set; }

        public CreateFromDesignPatternAction(DeclaredInterface declaredInterface, ElementType elementType, Folder folder) 
            : base(
                  DesignPatternActions.GetShortCreateActionName(elementType)
                  ,$"Create from design pattern {declaredInterface.EntityName}"
                  )
        {
            // Only element types with an entry in DesignPatternUtils.ApplyBehaviors may be created
            // this way. Any other type throws here, before any display data is set.
            if (!Flow.DesignPatternUtils.ApplyBehaviors.ContainsKey(elementType))
            {
                throw new NotSupportedException($"{elementType} does not support design pattern");
            }

            Name = DesignPatternActions.GetShortCreateActionName(elementType);
            // The category groups all create actions of one pattern. An interface named Invoice
            // gives "Create Invoice".
            Category = DesignPatternActions.GetCreateCategory(declaredInterface);
            EntityName = declaredInterface.EntityName;
            DisplayType = ActionDisplayType.Primary;
            MvcActionHandler = new MvcActionHandler("CreateFromDesignPatternActionHandler", true);

            this.ActionAddsType = typeof(CreateFromDesignPatternAction);
            // Flow through Form get order 1 to 7, and every other type gets int.MaxValue.
            this.Order = DesignPatternActions.GetIndexForCreateAction(elementType);

            // The suggested name is computed once, when the action is built, for the given folder.
            SuggestionName = ElementRegistrationUtils.SuggestNewName(elementType, folder.FolderID);
            this.declaredInterface = declaredInterface;
            this.elementType = elementType;
            this.folder = folder;
        }


        /// <summary>
        /// Creates the element from the design pattern under the given name
        /// and opens its designer.
        /// </summary>
        /// <param name="name">The new name for the element that is to be created.</param>
        internal void Process(string name)
        {
            // The designer is opened by the new registration's component id, so the registration
            // must be created first.
            ElementRegistration registration = DesignPatternUtils.CreateElementRegistration(this.declaredInterface.Id, folder.FolderID, elementType, name);
            
            NavigateCurrentSession.OpenDesigner(this.elementType, registration.ComponentRegistrationId);
        }


        /// <summary>
        /// Returns any problems that exist with the name specified.
        /// </summary>
        /// <param name="elementName">The new name the user has specified.</param>
        /// <param name="source">The object responsible for producing any validation issues reported.</param>
        internal ValidationIssue[] GetValidationIssues(string elementName, object source = null)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Only empty or whitespace names are reported, as a Fatal issue tied to the EntityName
            // property. Any other name gives an empty array.
            if (string.IsNullOrWhiteSpace(elementName))
            {
                issues.Add(new ValidationIssue(source, $"{elementType} Name cannot be empty", null, BreakLevel.Fatal, nameof(EntityName)));
            }

            return issues.ToArray();
        }
    }
}
