/*
 * A serializable data contract describing a navigation panel by its class name and integer width;
 * both setters store any value as given.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Represents a Navigation Panel specification 
    /// </summary>
    [DataContract]
    public class FolderNavigationPanel
    {
        private string navigationPanelClassName;
        private int width;

        [DataMember]
        public string NavigationPanelClassName
        {
            get { return navigationPanelClassName; }
            set { navigationPanelClassName = value; }
        }

        [DataMember]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
    }
}
