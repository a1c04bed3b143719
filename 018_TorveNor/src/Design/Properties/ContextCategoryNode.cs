using System.Runtime.Serialization;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A category node in the context.
	/// </summary>
	[DataContract]
	public sealed class ContextCategoryNode : ContextNode
	{
		/// <summary>
		/// Gets or sets a value indicating whether the category is initally collapsed or not.
		/// </summary>
		/// <value><c>true</c> if the category is initially collapsed; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool InitiallyCollapsed { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the category should be rendered as a popup editor button.
		/// </summary>
		/// <value><c>true</c> if the category should be rendered via popup editor.</value>
		[DataMember]
		public bool UsePopupEditor { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ContextCategoryNode"/> class.
		/// </summary>
        public ContextCategoryNode()
            : this(null)
        {
            UsePopupEditor = false;
            InitiallyCollapsed = false;
        }

        internal ContextCategoryNode(ICategoryGenerator category)
            : base(category == null ? string.Empty : category.Label, category == null ? -1 : category.SortKey)
        {
			
			// Only generators that implement the extended interface can ask for a popup editor or
			// an initially collapsed state. All others get false for both.
			if (category is ICategoryGeneratorEx)
            {
                ICategoryGeneratorEx genx = (ICategoryGeneratorEx)category;

                UsePopupEditor = genx.IsPopupEditor;
                InitiallyCollapsed = genx.IsInitiallyCollapsed;
            }
            else
            {
                UsePopupEditor = false;
                InitiallyCollapsed = false;
            }
        }
	}
}
