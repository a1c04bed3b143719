/*
 * Creates a generate-description text merge for one of three description fields, mirroring
 * CreateGenerateDescriptionFlowAction but built on SimpleCreateTextMergeAction. The constructor
 * relabels the action for the chosen field. The callback passes that same field to
 * CreateGenerateDescriptionTextMerge when it runs.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateGenerateDescriptionTextMergeAction : SimpleCreateTextMergeAction
    {
        /// <summary>
        /// The folder is taken from info.FolderId at call time, while forField is captured and sent
        /// unchanged to the folder service.
        /// </summary>
        public CreateGenerateDescriptionTextMergeAction(string folderId, GenerateDescriptionField forField) : base("Create Generate Description TextMerge", "Creates a Generate Description TextMerge Action", "Generate Descriptions", "Generate Description", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateGenerateDescriptionTextMerge(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId, forField), "Description TextMerge")
        {
            // The base constructor has already run, so these values overwrite its generic labels.
            // For example, EntityDescription sets Title "Generate Entity Description" and Name
            // "Text Merge for Entity Description".
            switch (forField)
            {
                case GenerateDescriptionField.EntityDescription:
                    this.Name = "Text Merge for Entity Description";
                    this.Description = "Creates a [Generate Entity Description] TextMerge";
                    this.Title = "Generate Entity Description";
                    break;
                case GenerateDescriptionField.CustomShortDescription:
                    this.Name = "Text Merge for Custom Short Description";
                    this.Description = "Creates a [Generate Custom Short Description] TextMerge";
                    this.Title = "Generate Custom Short Description";
                    break;
                case GenerateDescriptionField.CustomLongDescription:
                    this.Name = "Text Merge for Custom Long Description";
                    this.Description = "Creates a [Generate Custom Long Description] TextMerge";
                    this.Title = "Generate Custom Long Description";
                    break;
                // Values outside the three handled fields throw NotSupportedException, so no text
                // merge action is built for them.
                default:
                    throw new NotSupportedException($"{forField} is unknown");
            }
        }
    }
}
