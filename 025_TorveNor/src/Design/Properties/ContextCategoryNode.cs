/*
 * Serializable tree node for a property-grid category, carrying the popup and collapsed flags of
 * the category generator it is built from.
 */
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    [DataContract()]
    public sealed class ContextCategoryNode : ContextNode
    {
        [DataMember()]
        public bool InitiallyCollapsed{ get; set; }
        [DataMember()]
        public bool UsePopupEditor { get; set; }
        public ContextCategoryNode()
        {
            this.UsePopupEditor = false;
            this.InitiallyCollapsed = false;
        }
        /// <summary>
        /// Only an ICategoryGeneratorEx supplies the two flags; other generators leave both false.
        /// The base constructor throws ArgumentNullException for an empty name, so a null category,
        /// or one with an empty Label, throws here.
        /// </summary>
        internal ContextCategoryNode(ICategoryGenerator category) : base(category == null ? string.Empty : category.Label, category == null ? -1 : category.SortKey)
        {
            if(category is ICategoryGeneratorEx)
            {
                ICategoryGeneratorEx cx = (ICategoryGeneratorEx)category;
                this.UsePopupEditor = cx.IsPopupEditor;
                this.InitiallyCollapsed = cx.IsInitiallyCollapsed;
            }
            else
            {
                this.UsePopupEditor = false;
                this.InitiallyCollapsed = false;
            }
        }
    }
}
