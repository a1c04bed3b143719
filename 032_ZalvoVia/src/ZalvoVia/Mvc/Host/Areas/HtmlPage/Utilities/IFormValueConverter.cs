/*
 * Converts a string to an object of a requested DecisionsType and reports its own target type.
 */
using TorveNor.Design.Flow.Mapping;
using System;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public interface IFormValueConverter
    {
        DecisionsType TargetType { get; }

        object Convert(string value, DecisionsType targetType);
    }
}
