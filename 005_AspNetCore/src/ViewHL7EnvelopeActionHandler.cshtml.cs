/*
 * Renders a two-pane HTML viewer for the HL7 envelope text held by the page model's action.
 * ExecuteAsync writes a style block and then an empty tree menu (#lfmenu) and text pane
 * (#rttextarea). It then opens a script that wires expand/collapse buttons, and finally emits a
 * call to LoadHL7Message with the envelope's non-empty lines as a JSON array. The script must
 * follow the markup, because the jQuery click binding looks up #lfmenu immediately and would
 * attach to nothing if the list did not exist yet.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Razor;
    using ZalvoVia.Mvc.Host;
    using ZalvoVia.Mvc.Host.Models;
    using Decisions.HL7.Actions;

    /// <summary>
    /// The page is typed to MvcExecuteActionModel, so Model.BaseActionType is read without a cast
    /// at the model level, but it must hold a ViewHL7EnvelopeAction for the body to work.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"ca38f29473938d124e22793d50707e9a4a4de3c9", @"/ActionHandlers/ViewHL7EnvelopeActionHandler.cshtml")]
    public class ActionHandlers_ViewHL7EnvelopeActionHandler : Microsoft.AspNetCore.Mvc.Razor.RazorPage<MvcExecuteActionModel>
    {
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page strictly in document order: CSS first, then markup, then the script
        /// whose last statement carries the serialized envelope lines.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // In this stylesheet, .secondlev starts hidden, and .btn-plus draws a plus sign from
            // two 1px pseudo-element bars. The .active class hides the vertical bar so the button
            // shows a minus, and buttons inside .secondlev always show a minus.
            WriteLiteral("\r\n<style>\r\n    .clearfix {\r\n        clear: both;\r\n    }\r\n\r\n    .maindiv {\r\n        background: #e6eaf0;\r\n        display: block;\r\n        margin-top: 10px;\r\n        padding-bottom: 10px;\r\n    }\r\n\r\n    .tptitle {\r\n        background: #7699c6;\r\n        padding: 3px 5px;\r\n        color: #fff;\r\n        margin-bottom: 10px;\r\n        font-weight: bold;\r\n        font-size: 18px;\r\n    }\r\n\r\n    .lfdiv {\r\n        float: left;\r\n        width: 15%;\r\n    }\r\n\r\n        .lfdiv ul li {\r\n            list-style: none;\r\n            line-height: 24px;\r\n            cursor: pointer;\r\n        }\r\n\r\n        .lfdiv ul#lfmenu {\r\n            margin: 0 0 0 15px;\r\n            padding: 0;\r\n            overflow: auto;\r\n            max-height: 500px;\r\n        }\r\n\r\n            .lfdiv ul#lfmenu > li {\r\n                padding: 0 5px;\r\n            }\r\n        /* .lfdiv ul#lfmenu > li.active { background:#7699c6;}\r\n    .lfdiv ul#lfmenu > li:hover { background:rgba(0,0,0,0.1);} */\r\n        .lfdiv ul {\r\n            position: relative;\r\n        }\r\n\r\n            .lfdiv ul:before {\r\n                content: \"\";\r\n                position: absolute;\r\n                border-left: 1px dotted #797979;\r\n                height: 100%;\r\n                left: 5px;\r\n                top: -4px;\r\n            }\r\n\r\n            .lfdiv ul:after {\r\n                position: absolute;\r\n                content: \"\";\r\n                left: 5px;\r\n                bottom: 0;\r\n                width: 3px;\r\n                height: 11px;\r\n                background: #e6eaf0;\r\n            }\r\n\r\n            .lfdiv ul#lfmenu li {\r\n                padding-left: 15px;\r\n                position: relative;\r\n                white-space: pre;\r\n                overflow: hidden;\r\n                text-overflow: ellipsis;\r\n            }\r\n\r\n                .lfdiv ul#lfmenu li:before {\r\n                    position: absolute;\r\n                    content: \"\";\r\n                    width: 9px;\r\n                    border-bottom: 1px dotted #797979;\r\n                    left: 5px;\r\n                    top: 12px;\r\n                }\r\n\r\n            .lfdiv ul#lfmenu .thirdlev {\r\n            }\r\n\r\n                .lfdiv ul#lfmenu .thirdlev > li {\r\n                }\r\n\r\n            .lfdiv ul#lfmenu .secondlev {\r\n                display: none;\r\n            }\r\n\r\n    .rtdiv {\r\n        float: right;\r\n        width: 85%;\r\n        padding: 0 10px 0 0;\r\n    }\r\n\r\n        .rtdiv #rttextarea {\r\n            width: 100%;\r\n            padding: 5px;\r\n            resize: none;\r\n            height: 500px;\r\n            border: 1px solid #666;\r\n            background: #fff;\r\n        }\r\n\r\n            .rtdiv #rttextarea .hightlight {\r\n                background: #666;\r\n                color: #fff;\r\n            }\r\n\r\n    .btn-plus {\r\n        width: 11px;\r\n        height: 11px;\r\n        display: block;\r\n        background: #333;\r\n        position: absolute;\r\n        z-index: 10;\r\n        border-radius: 2px;\r\n        top: 7px;\r\n        left: 0;\r\n    }\r\n\r\n        .btn-plus:before,\r\n        .btn-plus:after {\r\n            content: \"\";\r\n            position: absolute;\r\n            left: 0;\r\n            right: 0;\r\n            bottom: 0;\r\n            top: 0;\r\n            margin: auto;\r\n            background: #fff;\r\n        }\r\n\r\n        .btn-plus:before {\r\n            width: 1px;\r\n            height: 7px;\r\n        }\r\n\r\n        .btn-plus:after {\r\n            width: 7px;\r\n            height: 1px;\r\n        }\r\n\r\n        .btn-plus.active:before,\r\n        .lfdiv ul#lfmenu .secondlev .btn-plus:before {\r\n            display: none;\r\n        }\r\n\r\n    .lfdiv ul#lfmenu li:last-child:after {\r\n        position: absolute;\r\n        left: 3px;\r\n        content: \"\";\r\n        width: 5px;\r\n        height: 100%;\r\n        background: #e6eaf0;\r\n        top: 18px;\r\n        z-index: 10;\r\n    }\r\n</style>\r\n\r\n");
#line 169 "/ActionHandlers/ViewHL7EnvelopeActionHandler.cshtml"
  
    // A ViewHL7EnvelopeAction of any other type makes this cast throw InvalidCastException. A null
    // BaseActionType casts to null and only fails later, when Envelope is read while splitting.
    ViewHL7EnvelopeAction envelope = (ViewHL7EnvelopeAction)Model.BaseActionType;

#line default
#line hidden
            // Buttons are inserted 500 ms after load, before each .secondlev or .thirdlev element.
            // The click handler is therefore delegated from #lfmenu so that it still catches those
            // later buttons. Opening one branch first slides up every .secondlev and clears every
            // active button, so at most one branch is expanded at a time.
            WriteLiteral(@"

<div class=""maindiv"">
    <div class=""lfdiv"">
        <ul id=""lfmenu""></ul>
    </div>
    <div class=""rtdiv"">
        <div id=""rttextarea""></div>
    </div>

    <div class=""clearfix""></div>
</div>


<script>
    setTimeout(function () {
        $("".secondlev, .thirdlev"").each(function () {
            $(this).before(""<a href='javascript:void(0)' class='btn-plus'></a>"");
        });
    }, 500);

    jQuery("".lfdiv >  #lfmenu"").on(""click"", ""li > .btn-plus"", function () {
        if (jQuery(this).hasClass(""active"")) {
            jQuery(this).next("".secondlev"").slideUp();
            jQuery(this).removeClass(""active"");
        } else {
            jQuery("".secondlev"").slideUp();
            jQuery("".btn-plus"").removeClass(""active"");
            jQuery(this).addClass(""active"");
            jQuery(this).next("".secondlev"").slideDown();
        }
    });

");
    // Example: "MSH|a\r\n\r\nPID|b\n" yields ["MSH|a", "PID|b"], because blank lines and the
    // trailing break are dropped by RemoveEmptyEntries.
    string[] lines = envelope.Envelope.Split(new string[] {"\n","\r\n"}, StringSplitOptions.RemoveEmptyEntries);
            // This text and the closing ");" written after the array together form the statement
            // LoadHL7Message([...]);.
            WriteLiteral("    LoadHL7Message(");
#line 250 "/ActionHandlers/ViewHL7EnvelopeActionHandler.cshtml"
              Write(Html.Raw(Newtonsoft.Json.JsonConvert.SerializeObject(lines, new Newtonsoft.Json.JsonSerializerSettings { StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.EscapeHtml })));

#line default
#line hidden
            // Closes the LoadHL7Message call and the script element, ending the page output.
            WriteLiteral(");\r\n</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are filled by the Razor view activator before ExecuteAsync runs. Of
        /// them, only Html is used in this page, to emit the raw JSON array.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<MvcExecuteActionModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
