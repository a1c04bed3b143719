using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.StaticFiles;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// The MIME type of each known file extension, keyed by the extension without its dot (as
    /// FileData.FileType gives it) and compared without case, e.g. "pdf" gives "application/pdf".
    /// The table is the one the server's static files use.
    /// </summary>
    public static class MimeTypesHolder
    {
        public static readonly IDictionary<string, string> MimeTypes = new FileExtensionContentTypeProvider().Mappings
            .ToDictionary(m => m.Key.TrimStart('.'), m => m.Value, StringComparer.OrdinalIgnoreCase);
    }
}
