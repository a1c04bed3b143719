/*
 * Serves as the base for form value converters. Subclasses implement Convert from a string to the
 * given DecisionsType, and TargetType is a plain settable virtual property.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Web;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public abstract class AbstractDefaultFormValueConverter : IFormValueConverter
    {
        public abstract object Convert(string value, DecisionsType targetType);
        public virtual DecisionsType TargetType { get; set; }
    }
}
