/*
 * Settable properties identifying an instance, action entity, folder and menu, plus flags and
 * filters for actions and descriptions.
 */
namespace JalroTia.Models
{
    public class ReportRowDescriptionAndActionModel
    {
        /// <summary>
        /// Both PreviewShowActions and ShowDescription start as true, so callers must clear them
        /// explicitly to hide them.
        /// </summary>
        public ReportRowDescriptionAndActionModel()
        {
            PreviewShowActions = true;
            ShowDescription = true;
        }
        public string InstanceId { get; set; }
        public string ActionEntityName { get; set; }
        public string ActionEntityID { get; set; }
        public string FolderId { get; set; }
        public bool PreviewShowActions { get; set; }
        public string MenuInstanceId { get; set; }
        public bool ShowDescription { get; set; }
        public bool IgnoreNavigateToParent { get; set; }
        public string MenuType { get; set; }
        public bool GetActionsOfSpecificCategory { get; set; }
        public string FilterActionCategoryName { get; set; }
        public string DisplayViewType { get; set; }

        public string CustomDescription { get; set; }
    }
}
