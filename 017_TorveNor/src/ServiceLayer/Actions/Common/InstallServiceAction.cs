/*
 * Describes an install-service action as five flags: a drag-drop target switch and four Allow
 * switches. The shorter constructor chains to the full one with a null category. The full
 * constructor copies the flags and names a SilverLight handler, the only handler this type sets.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class InstallServiceAction : BaseActionType
    {
        public InstallServiceAction(string name, string description, bool isDragDropTarget, bool allowServiceDLL, bool allowWebDLL, bool allowSilverLightDLL, bool allowWebPages) :
            this(name, description, null, isDragDropTarget, allowServiceDLL, allowWebDLL, allowSilverLightDLL, allowWebPages) { }

        /// <summary>
        /// Backing fields for the DataMember properties below. The full constructor, which the
        /// shorter one chains to, overwrites all five from its arguments.
        /// </summary>
        private bool isDragDropTarget = true;
        private bool allowServiceDLL;
        private bool allowWebDLL;
        private bool allowWebPages;
        private bool allowSilverLightDLL;

        public InstallServiceAction(string name, string description, string category, bool isDragDropTarget, bool allowServiceDLL, bool allowWebDLL, bool allowSilverLightDLL, bool allowWebPages)
            : base(name, description, category)
        {
            this.isDragDropTarget = isDragDropTarget;
            this.allowServiceDLL = allowServiceDLL;
            // Fields are matched by name, not position: allowWebDLL comes before
            // allowSilverLightDLL in the parameter list, but each value lands in its own field.
            this.allowSilverLightDLL = allowSilverLightDLL;
            this.allowWebDLL = allowWebDLL;
            this.allowWebPages = allowWebPages;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("InstallServiceHandler");
        }

        [DataMember]
        public bool AllowServiceDLL { get { return this.allowServiceDLL; } set { this.allowServiceDLL = value; } }

        [DataMember]
        public bool AllowWebDLL { get { return this.allowWebDLL; } set { this.allowWebDLL = value; } }

        [DataMember]
        public bool AllowSilverLightDLL { get { return this.allowSilverLightDLL; } set { this.allowSilverLightDLL = value; } }

        [DataMember]
        public bool AllowWebPages { get { return this.allowWebPages; } set { this.allowWebPages = value; } }

        [DataMember]
        public bool IsDragDropTarget { get { return this.isDragDropTarget; } set { this.isDragDropTarget = value; } }

    }
}
