/*
 * Holds one fixed column layout for a grid that lists folder entities: nine ReportColumnInfo
 * entries for an id, the entity name, who last saved it and when, who created it and when, its
 * short type name, its state and a hidden flag. The array and its entries are created once, when
 * the class is first used, and every reader gets the same instances. Its element type is the one
 * DataGrid.Columns holds, so it can be placed in that property directly.
 */
namespace ZalvoVia.Mvc.Host.Models
{
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.Service.Comunication;

    /// <summary>
    /// Every column is left aligned, never wraps and starts with SortingOrder None. The columns
    /// differ only in title, field name, width (100 or 50), type name, and whether sorting,
    /// grouping and showing are allowed. The two date columns give the full name of
    /// System.DateTime, Hidden gives that of System.Boolean, and the rest give that of
    /// System.String.
    /// </summary>
    public static class FolderData
    {
        /// <summary>
        /// The columns
        /// </summary>
        public static ReportColumnInfo[] Columns = new ReportColumnInfo[] {

            new ReportColumnInfo
            {
                // Id is the only column with IsVisible false, and it can be neither sorted nor
                // grouped. State can be grouped but not sorted. Hidden is the only column that
                // sets IsHidden; it is still marked visible and can be neither sorted nor grouped.
                Title = "Id",
                FieldName = "Id",
                Alignment = TextAlignment.Left,
                AllowSort = false,
                SortingOrder = SortOrder.None,
                AllowGroup = false,
                Width = 100,
                FullTypeName = typeof(string).FullName,
                IsVisible = false,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "Entity Name",
                FieldName = "EntityName",
                Alignment = TextAlignment.Left,
                AllowSort = true,
                SortingOrder = SortOrder.None,
                AllowGroup = true,
                Width = 100,
                FullTypeName = typeof(string).FullName,
                IsVisible = true,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "Last Saved By",
                FieldName = "ModifiedBy",
                Alignment = TextAlignment.Left,
                AllowSort = true,
                SortingOrder = SortOrder.None,
                AllowGroup = true,
                Width = 50,
                FullTypeName = typeof(string).FullName,
                IsVisible = true,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "Last Saved On",
                FieldName = "ModifiedDate",
                Alignment = TextAlignment.Left,
                AllowSort = true,
                SortingOrder = SortOrder.None,
                AllowGroup = true,
                Width = 100,
                FullTypeName = typeof(System.DateTime).FullName,
                IsVisible = true,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "Created By",
                FieldName = "CreatedBy",
                Alignment = TextAlignment.Left,
                AllowSort = true,
                SortingOrder = SortOrder.None,
                AllowGroup = true,
                Width = 50,
                FullTypeName = typeof(string).FullName,
                IsVisible = true,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "Created On",
                FieldName = "CreatedOn",
                Alignment = TextAlignment.Left,
                AllowSort = true,
                SortingOrder = SortOrder.None,
                AllowGroup = true,
                Width = 100,
                FullTypeName = typeof(System.DateTime).FullName,
                IsVisible = true,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "Short Type Name",
                FieldName = "ShortTypeName",
                Alignment = TextAlignment.Left,
                AllowSort = true,
                SortingOrder = SortOrder.None,
                AllowGroup = true,
                Width = 100,
                FullTypeName = typeof(string).FullName,
                IsVisible = true,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "State",
                FieldName = "State",
                Alignment = TextAlignment.Left,
                AllowSort = false,
                SortingOrder = SortOrder.None,
                AllowGroup = true,
                Width = 50,
                FullTypeName = typeof(string).FullName,
                IsVisible = true,
                Wrapping = TextWrapping.NoWrap
            },
            new ReportColumnInfo
            {
                Title = "Hidden",
                FieldName = "Hidden",
                Alignment = TextAlignment.Left,
                AllowSort = false,
                SortingOrder = SortOrder.None,
                AllowGroup = false,
                Width = 50,
                FullTypeName = typeof(bool).FullName,
                IsVisible = true,
                IsHidden = true,
                Wrapping = TextWrapping.NoWrap
            }
        };
    }
}
