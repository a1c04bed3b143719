/*
 * Creates a generate-description flow for one of three description fields, using the entity
 * actions folder service. After the base constructor, it relabels itself for the chosen field. The
 * field is captured in the creation callback and reaches the service only when that callback runs.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateGenerateDescriptionFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// forField has two uses: it picks the labels in the switch below, and the callback
        /// captures it as the last argument to CreateGenerateDescriptionFlow.
        /// </summary>
        public CreateGenerateDescriptionFlowAction(string folderId, GenerateDescriptionField forField) : base("Create Generate Description Flow", "Creates a Generate Description flow Action", "Generate Descriptions", "Generate Description", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateGenerateDescriptionFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId, forField), "Description Flow")
        {
            // This runs after the base constructor, so these assignments replace the generic
            // labels passed to base. For example, CustomLongDescription gives Name "Flow for
            // Custom Long Description".
            switch (forField)
            {
                case GenerateDescriptionField.EntityDescription:
                    this.Name = "Flow for Entity Description";
                    this.Description = "Creates a [Generate Entity Description] flow";
                    this.Title = "Generate Entity Description";
                    break;
                case GenerateDescriptionField.CustomShortDescription:
                    this.Name = "Flow for Custom Short Description";
                    this.Description = "Creates a [Generate Custom Short Description] flow";
                    this.Title = "Generate Custom Short Description";
                    break;
                case GenerateDescriptionField.CustomLongDescription:
                    this.Name = "Flow for Custom Long Description";
                    this.Description = "Creates a [Generate Custom Long Description] flow";
                    this.Title = "Generate Custom Long Description";
                    break;
                // Any other value, such as an integer cast to the enum, throws
                // NotSupportedException, so no instance is produced for it.
                default:
                    throw new NotSupportedException($"{forField} is unknown");
            }
        }
    }
}
