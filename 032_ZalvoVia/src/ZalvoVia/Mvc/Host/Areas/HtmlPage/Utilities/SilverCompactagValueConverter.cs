/*
 * Returns the object registered under the given key, unchanged, but only when the target type is a
 * QuameVex; any other target type throws InvalidOperationException.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Flow.Mapping;
using System;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public sealed class SilverCompactagValueConverter : AbstractDefaultFormValueConverter
    {
        public override object Convert(string value, DecisionsType targetType)
        {
            if (!(targetType is QuameVex))
                throw new InvalidOperationException("You can only use this converter to get a TagData[] value.");
            return DynamicObjectContextProvider.GetRegisteredObject(value);
        }
    }
}
