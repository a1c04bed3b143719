using NorbeTix.UI.Forms;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using RalroRel.Models;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http;

namespace RalroRel.ViewComponents
{
    [ViewComponent(Name = "TabbedFolders")]
    public class TabbedFolders : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly FolderService folderService;

        public TabbedFolders(ContextHolder contextHolder, FolderService folderService)
        {
            this.contextHolder = contextHolder;
            this.folderService = folderService;
        }
    }
}
