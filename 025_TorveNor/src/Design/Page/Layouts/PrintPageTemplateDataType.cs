/*
 * Lists the kinds of live data a print page template can show. The members are numbered explicitly
 * 0 to 4. Each has a Description for display and an EnumMember mark, so data contract
 * serialization carries it.
 */
namespace TorveNor.Design.Page.Layouts {
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum PrintPageTemplateDataType : int {
        [System.ComponentModel.Description("Current Page Name")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PageName = 0,
        [System.ComponentModel.Description("Current Folder Name")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderName = 1,
        [System.ComponentModel.Description("Current Folder Path")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderPath = 2,
        [System.ComponentModel.Description("Current User Email")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CurrentUserEmail = 3,
        /// <summary>
        /// PageNumber is the one member whose Description does not begin with "Current".
        /// </summary>
        [System.ComponentModel.Description("Page Number")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PageNumber = 4,
    }
}
