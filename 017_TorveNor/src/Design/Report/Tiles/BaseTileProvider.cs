/*
 * Base pieces for grouping report rows into named tiles. BaseTileAttribute finds the first tile
 * attribute on a member so it can create a provider. BaseTileProvider keeps the field name, sort
 * description and an image provider, while derived classes assign each row or data pair to a tile
 * through ProcessRow. RowsInTile then filters rows by the tile name that ProcessRow returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TorveNor.ServiceLayer.Services.ContextData;
namespace TorveNor.Design.Report.Tiles
{
    public abstract class BaseTileAttribute : Attribute
    {
        public abstract ITileProvider CreateTileProvider();
        public static BaseTileAttribute GetTileAttribute(MemberInfo memberInfo)
        {
            if (memberInfo == null)
            {
                throw new ArgumentNullException("memberInfo");
            }
            // Inherited attributes count; when there are several only the first returned is used,
            // and no match gives null.
            object[] customAttributes = memberInfo.GetCustomAttributes(typeof(BaseTileAttribute), true);
            if (!Utilities.ArrayUtilities.IsEmpty(customAttributes))
            {
                return (BaseTileAttribute)customAttributes[0];
            }
            return null;
        }
    }
    public abstract class BaseTileProvider :ITileProvider
    {
        public const string NullTileName = "n/a";
        protected string fieldName;
        protected string[] tileNames;
        protected string sortDescription;
        protected ITileImageProvider tileImageProvider;
        public BaseTileProvider()
        {
            // GetTileProvider is virtual and called from the constructor, so an override runs
            // before the derived constructor body; a null result falls back to the default image
            // provider.
            tileImageProvider = this.GetTileProvider(); if (tileImageProvider == null)
            {
                tileImageProvider = new DefaultTileImageProvider();
            }
        }
        public string FieldName
        {
            get
            {
                return this.fieldName;
            }
            set
            {
                this.fieldName = value;
            }
        }
        public string SortDescription
        {
            get
            {
                return this.sortDescription;
            }
            set
            {
                this.sortDescription = value;
            }
        }
        /// <summary>
        /// A null array counts as empty; rows whose ProcessRow returns null never match, and the
        /// name comparison is ordinal and case-sensitive, so tileName must be non-null once any row
        /// yields tile data.
        /// </summary>
        public virtual DataRow[] RowsInTile(string tileName, DataRow[] rows)
        {
            List<DataRow> matchingRows = new List<DataRow>();
            DataRow[] rowsOrEmpty = rows ?? new DataRow[0];
            for (int i = 0; i < rowsOrEmpty.Length; i++)
            {
                DataRow dataRow = rowsOrEmpty[i];
                TileData tileData = this.ProcessRow(dataRow);
                if (tileData != null && tileName.Equals(tileData.Name))
                {
                    matchingRows.Add(dataRow);
                }
            }
            return matchingRows.ToArray();
        }
        public virtual ITileImageProvider GetTileProvider()
        {
            return new DefaultTileImageProvider();
        }

        public abstract TileData ProcessRow(DataRow row);
        public abstract TileData ProcessRow(DataPair pair);
    }
}
