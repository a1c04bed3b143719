/*
 * Carries instance, entity, folder and menu ids together with display flags and action filter
 * settings.
 */
namespace RalroRel.Areas.HtmlPage.Models.Page
{
    public class FilterActionsModel
    {
        public string InstanceId { get; set; }
        public string ActionEntityName { get; set; }
        public string ActionEntityId { get; set; }
        public string FolderId { get; set; }
        public bool PreviewShowActions { get; set; }
        public string MenuInstanceId { get; set; }
        /// <summary>
        /// The category and name filters are each held as a single string. FilterByCategories and
        /// FilterByName are separate flags, and nothing in this class links a flag to its string.
        /// </summary>
        public string ActionCategoriesToFilter { get; set; }
        public string ActionNamesToFilter { get; set; }
        public bool ShowDescription { get; set; }
        public bool IgnoreNavigateToParent { get; set; }
        public string MenuType { get; set; }
        public bool FilterByCategories { get; set; }
        public bool FilterByName { get; set; }
    }
}
