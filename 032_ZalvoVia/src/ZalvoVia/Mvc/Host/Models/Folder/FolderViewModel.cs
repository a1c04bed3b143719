/*
 * Folder view model that carries a single PageViewModel. The parameterless constructor leaves Page
 * null until a caller assigns it, for example before the view renders it.
 */
using System.Web;
using Newtonsoft.Json;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Roles;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Tags;
using TorveNor.ServiceLayer.Presentation;
using TorveNor.ServiceLayer.Services.Presentation;
using ZalvoVia.Mvc.Host.Models.Document;

namespace ZalvoVia.Mvc.Host.Models.Folder
{
    public class FolderViewModel
    {
        public PageViewModel Page { get; set; }
        public FolderViewModel()
        {
        }
    }
}
