/*
 * Turns a non-blank key into the FileData object registered under it in
 * DynamicObjectContextProvider. Blank or whitespace input yields null, and so does a registered
 * object of another type, through the as cast.
 */
using System;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public sealed class CSVDataValueConverter : AbstractDefaultFormValueConverter
    {
        public override object Convert(string value, DecisionsType targetType)
        {
            FileData result = null;
            if (!string.IsNullOrWhiteSpace(value))
            {
                result = DynamicObjectContextProvider.GetRegisteredObject(value) as FileData;
                return result;
            }
            return null;
        }
    }
}
