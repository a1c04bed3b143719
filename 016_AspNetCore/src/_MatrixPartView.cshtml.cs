/*
 * Declares part of the Razor page class for the report area's matrix partial view, with an object
 * model, a SHA1 checksum attribute tying it to its view path, and warning 1591 for missing XML
 * comments suppressed until the file ends.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Abstractions;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.Routing;
    using Microsoft.AspNetCore.Mvc.ViewEngines;
    using Microsoft.AspNetCore.Razor.TagHelpers;

    #line default
    #line hidden
    using System.Text.Encodings.Web;

    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("SHA1", "e978e558d8454dd111c80465101f3f373a8add49", "/Areas/HtmlPage/Views/Report/_MatrixPartView.cshtml")]
    public partial class Areas_HtmlPage_Views_Report__MatrixPartView : Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    {
        /// <summary>
        /// Both level fields belong to each page instance and read as zero until assigned.
        /// </summary>
        private int maxColumnLevel;
        private int maxRowLevel;
    }
}
#pragma warning restore 1591
