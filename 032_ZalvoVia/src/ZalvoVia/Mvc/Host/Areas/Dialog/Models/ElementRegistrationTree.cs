/*
 * Holds the root node of an element-registration folder tree, along with the name of a client-side
 * function to call when a tree node is selected; it does no loading itself.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Security;
using System.Web;
using TorveNor.Design.Properties;
namespace ZalvoVia.Mvc.Host.Areas.Dialog.Models
{
    public sealed class ElementRegistrationTree
    {
        private ElementRegistrationFolderNodeModel rootModelNode;

        public string OnTreeNodeSelectCallFunction = string.Empty;



        public ElementRegistrationTree()
        {
            
        }

        /// <summary>
        /// A plain get and set; assigning a node neither refreshes nor initializes it.
        /// </summary>
        public ElementRegistrationFolderNodeModel RootModelNode
        {
            get
            {
                return this.rootModelNode;
            }
            set
            {
                this.rootModelNode = value;
            }
        }
    }
}
