using TorveNor.ServiceLayer.Services.CMS.Templates;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    /// <summary>
    /// This data structure is what the user enters in when adding a Template
    /// </summary>
    class AddPageTemplateInfo : PageTemplateInfo
    {
        /// <summary>
        /// Adds no fields of its own, so a new template starts from the defaults of
        /// PageTemplateInfo.
        /// </summary>
        public AddPageTemplateInfo() : base()
        {            
            
        }
    }
}
