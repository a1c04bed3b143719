/*
 * Data contract that sorts the resources of a checkout into three arrays: to update, to merge and
 * to delete.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository.Client
{
    [DataContract]
    public class CheckoutResources
    {
        /// <summary>
        /// Each backing field starts as an empty array, so a constructed instance never returns
        /// null. DataContractSerializer does not run field initializers, and a setter can assign
        /// null, so deserialized or reassigned values can still be null.
        /// </summary>
        private ResourceCheckoutInfo[] toUpdate = new ResourceCheckoutInfo[0];

        [DataMember]
        public ResourceCheckoutInfo[] ToUpdate
        {
            get { return toUpdate; }
            set { toUpdate = value; }
        }

        private ResourceCheckoutInfo[] toMerge = new ResourceCheckoutInfo[0];

        [DataMember]
        public ResourceCheckoutInfo[] ToMerge
        {
            get { return toMerge; }
            set { toMerge = value; }
        }

        private ResourceCheckoutInfo[] toDelete = new ResourceCheckoutInfo[0];

        [DataMember]
        public ResourceCheckoutInfo[] ToDelete
        {
            get { return toDelete; }
            set { toDelete = value; }
        }
    }
}
