/*
 * Turns a report cell's stored value into an HTML fragment for the report viewer.
 * GetInlineFieldText first checks for a "url|^|text" pair, then asks GetPlatformActionType how to
 * read the value and renders a run-flow link, an open-URL link, a plain link or encoded text to
 * match. BuildParameters reads the query of a flow action, and IsGeneralUrlValid limits live links
 * to absolute http and https addresses. Every piece of stored text passes through HTML, attribute
 * or JavaScript encoding before it reaches the markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json.Linq;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Flow;
using System.Security.Permissions;
using ZalvoVia.Mvc.Host.Models;
using System.Security.Authentication;
using System.Collections;
using System.Web.Script.Serialization;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// Has no state; every member is static, so calls can come from any request in any order.
    /// </summary>
    public class ReportViewerHelper
    {
        public const string URL_TEXT_SEPARATOR = "|^|";

        /// <summary>
        /// Returns markup for one cell. rowID and reportContextID are the row and report the cell
        /// belongs to; when includeAction is false, flow and open-URL links are drawn with no click
        /// behaviour.
        /// </summary>
        public static string GetInlineFieldText(string platformURL, int rowID, string reportContextID, bool includeAction = true)
        {
            string url = platformURL;
            // Finds only the first separator, so the display text may itself contain "|^|".
            int separatorIndex = url.IndexOf(ReportViewerHelper.URL_TEXT_SEPARATOR);
            PlatformActionType urlType;
            if (separatorIndex > -1)
            {
                //Custom URL & Text
                string onlyUrl = url.Substring(0, separatorIndex);
                string urlText = url.Substring(separatorIndex + ReportViewerHelper.URL_TEXT_SEPARATOR.Length);

                try
                {
                    // An empty link part, as in "|^|Docs", skips this branch and falls through to
                    // the action-type handling below.
                    if(!string.IsNullOrEmpty(onlyUrl))
                    {
                        if (IsGeneralUrlValid(onlyUrl))
                        {
                            return String.Format("<a class='ReportInlineUrlField' href='{0}' target='_blank'>{1}</a>", HttpUtility.HtmlAttributeEncode(onlyUrl), HttpUtility.HtmlEncode(urlText));
                        }
                        // A link part that is not absolute http or https still shows its text, but
                        // with no href.
                        return String.Format("<a class='ReportInlineUrlField'>{0}</a>", HttpUtility.HtmlEncode(urlText));
                    }
                }
                catch
                {
                }
            }

            urlType = GetPlatformActionType(platformURL);
           
            if (urlType == PlatformActionType.RunFlow)
            {
                //Run flow
                IDictionary<string, string> urlParameters = BuildParameters(platformURL);
            
                string flowID = (urlParameters.ContainsKey("id")) ? urlParameters["id"] : null;
                string showUIStr = (urlParameters.ContainsKey("showUI")) ? urlParameters["showUI"] : null;
                string inlineText = (urlParameters.ContainsKey("text")) ? urlParameters["text"] : string.Empty;

                string mapName = flowID; 

                bool showUI = false;
                // An absent or empty showUI means true, but a value bool.TryParse rejects, such as
                // "yes", leaves showUI false.
                if (!string.IsNullOrEmpty(showUIStr))
                {
                    bool parsedShowUI;
                    if(bool.TryParse(showUIStr, out parsedShowUI))
                    {
                        showUI = parsedShowUI;
                    }
                }
                else
                {
                    showUI = true;
                }

                string renderedText = string.Empty;
                if (includeAction)
                {
                    // The flow id, row id and showUI flag are written as attributes for the page's
                    // script to read.
                    renderedText = String.Format("<a class='ReportInlineUrlField run-flow-inline-field' flowId='{0}' rowId='{1}' showUI='{2}'>{3}</a>", HttpUtility.HtmlAttributeEncode(mapName), rowID, showUI.ToString().ToLower(), HttpUtility.HtmlEncode(inlineText));
                }
                else
                {
                    renderedText = String.Format("<a class='ReportInlineUrlField'>{0}</a>", HttpUtility.HtmlEncode(inlineText));
                }
              
                return renderedText;
            }
            else if (urlType == PlatformActionType.OpenUrl)
            {
                // Parsed by hand instead of with BuildParameters, so a target value can keep its
                // own '&' and '=' characters.
                IDictionary<string, string> urlParameters = new Dictionary<string, string>();

                string query = null;
                UriBuilder uribuilder = new UriBuilder(platformURL);

                // UriBuilder.Query includes the leading '?', so a length of one means an empty
                // query.
                if (uribuilder.Query.Length > 1)
                {
                    query = uribuilder.Uri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped);
                }

                if (!string.IsNullOrEmpty(query))
                {
                    string targetAndValue = "target=";
                    string textAndValue = "text=";

                    // Each IndexOf finds the first match anywhere in the query, even inside the
                    // other parameter's value.
                    int targetIndex = query.IndexOf(targetAndValue);
                    int textIndex = query.IndexOf(textAndValue);

                    if (targetIndex > -1)
                    {
                        string targetStub = null;

                        if (targetIndex < textIndex)
                        {
                            targetStub = query.Substring(targetIndex, textIndex - targetIndex - 1);
                        }
                        else
                        {
                            // When text comes first or is absent, the target runs to the end of
                            // the query.
                            targetStub = query.Substring(targetIndex);
                        }
                        urlParameters.Add("target", targetStub.Substring(targetAndValue.Length));
                    }

                    if (textIndex > -1)
                    {
                        string textStub = null;

                        if (textIndex < targetIndex)
                        {
                            // The same rule in reverse: the text stops one character before
                            // "target=", dropping the joining '&'.
                            textStub = query.Substring(textIndex, targetIndex - textIndex - 1);
                        }
                        else
                        {
                            textStub = query.Substring(textIndex);
                        }
                        urlParameters.Add("text", textStub.Substring(textAndValue.Length));
                    }
                }

                string target = (urlParameters.ContainsKey("target")) ? urlParameters["target"] : null;
                string inlineText = (urlParameters.ContainsKey("text")) ? urlParameters["text"] : string.Empty;

                // Only "target" and "text" are ever added to urlParameters above, so this lookup never
                // finds a value and showPopup stays false.
                string showPopupStr = (urlParameters.ContainsKey("showPopup")) ? urlParameters["showPopup"] : null;
                bool showPopup = false;
                if (!string.IsNullOrEmpty(showPopupStr))
                {
                    bool parsedShowPopup;
                    if (bool.TryParse(showPopupStr, out parsedShowPopup))
                    {
                        showPopup = parsedShowPopup;
                    }
                }

                string windowOptions = string.Empty;
                if (showPopup)
                    windowOptions = String.Format(", 'directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=yes,width=800,height=600'");

                string renderedText = string.Empty;

                // A target that is missing or not absolute http or https gives an inert link
                // carrying only the text.
                if (includeAction && IsGeneralUrlValid(target))
                {
                    // The target is escaped for a JavaScript string first and then for the HTML
                    // attribute, because the browser decodes the attribute before it runs the
                    // script.
                    string onClickHandler = String.Format("window.open('{0}', '_blank' {1});", HttpUtility.JavaScriptStringEncode(target), windowOptions);
                    renderedText = String.Format("<a class='ReportInlineUrlField' onclick=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(onClickHandler), HttpUtility.HtmlEncode(inlineText));
                }
                else
                {
                    renderedText = String.Format("<a class='ReportInlineUrlField'>{0}</a>", HttpUtility.HtmlEncode(inlineText));
                }

                return renderedText;
            }
            else if (urlType == PlatformActionType.Default)
            {
                string renderedText = string.Empty;

                if (platformURL.IndexOf(URL_TEXT_SEPARATOR) > -1)
                {
                    string separator = ReportViewerHelper.URL_TEXT_SEPARATOR;

                    int textIndex = platformURL.IndexOf(separator);
                    // The value splits at the first separator into the link and the shown text.
                    string target = platformURL.Substring(0, textIndex);
                    string text = platformURL.Substring(textIndex + separator.Length);

                    if (includeAction && IsGeneralUrlValid(target))
                    {
                        string onClickHandler = String.Format("window.open('{0}', '_blank');", HttpUtility.JavaScriptStringEncode(target));
                        renderedText = String.Format("<a class='ReportInlineUrlField' onclick=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(onClickHandler), HttpUtility.HtmlEncode(text));
                    }
                    else
                    {
                        renderedText = String.Format("<a class='ReportInlineUrlField'>{0}</a>", HttpUtility.HtmlEncode(text));
                    }

                    return renderedText;
                }
                else
                {
                    // Without a separator the value is both the link and its shown text.
                    if (IsGeneralUrlValid(platformURL))
                    {
                        if (includeAction)
                        {
                            string onClickHandler = String.Format("window.open('{0}', '_blank');", HttpUtility.JavaScriptStringEncode(platformURL));
                            renderedText = String.Format("<a class='ReportInlineUrlField' onclick=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(onClickHandler), HttpUtility.HtmlEncode(platformURL));
                        }
                        else
                        {
                            renderedText = String.Format("<a class='ReportInlineUrlField'>{0}</a>", HttpUtility.HtmlEncode(platformURL));
                        }
                    }
                    else
                    {
                        // A value that parsed as a Uri but is not absolute http or https, such as
                        // a relative path, is shown as plain text.
                        renderedText = String.Format("<span>{0}</span>", HttpUtility.HtmlEncode(platformURL));
                    }

                    return renderedText;
                }
            }

            // Reached for Unkown values, such as null, empty, or strings that Uri cannot parse.
            // The value is emitted as encoded text.
            return HttpUtility.HtmlEncode(platformURL);
        }

        /// <summary>
        /// Checks if a URL is valid for http and https, ignoring any other protocol
        /// </summary>
        private static bool IsGeneralUrlValid(string url)
        {
            // Null, relative and non-http schemes such as mailto all give false.
            if (System.Uri.TryCreate(url, UriKind.Absolute, out Uri urlOnly))
            {
                return (urlOnly.Scheme == Uri.UriSchemeHttp || urlOnly.Scheme == Uri.UriSchemeHttps);
            }
            return false;
        }

        /// <summary>
        /// Returns an empty dictionary when the value is null or empty or has no query; otherwise
        /// the query is partly unescaped and handed to StringUtils.UriQueryToDictionary.
        /// </summary>
        public static IDictionary<string, string> BuildParameters(string platformUrl)
        {
            IDictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            string query = null;

            if (!string.IsNullOrEmpty(platformUrl))
            {
                UriBuilder uribuilder = new UriBuilder(platformUrl);
                // The length check skips a lone '?', for the same reason as in GetInlineFieldText.
                if (uribuilder.Query.Length > 1)
                {
                    query = uribuilder.Uri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped);
                }

                if (!string.IsNullOrEmpty(query))
                {
                    result = TorveNor.StringUtils.UriQueryToDictionary(query);
                }
            }

            return result;
        }

        public static PlatformActionType GetPlatformActionType(string platformUrl)
        {
            PlatformActionType urlType = PlatformActionType.Unkown;

            if (!string.IsNullOrEmpty(platformUrl))
            {
                Uri urlWrapper;
                // RelativeOrAbsolute lets plain text such as "abc" parse, so most strings reach
                // the checks below.
                if (System.Uri.TryCreate(platformUrl, UriKind.RelativeOrAbsolute, out urlWrapper))
                {
                    string scheme;
                    try
                    {
                        // A relative Uri throws InvalidOperationException on Scheme and Host; both
                        // are caught and set to null so the value drops to Default.
                        scheme = urlWrapper.Scheme;
                    }
                    catch (InvalidOperationException)
                    {
                        scheme = null;
                    }

                    string host;
                    try
                    {
                        host = urlWrapper.Host;
                    }
                    catch (InvalidOperationException)
                    {
                        host = null;
                    }

                    if ((scheme != null) && (host != null))
                    {
                        if (String.Compare("reportaction", urlWrapper.Scheme, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (String.Compare("flow", urlWrapper.Host, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                urlType = PlatformActionType.RunFlow;
                            }
                            else if (String.Compare("url", urlWrapper.Host, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                urlType = PlatformActionType.OpenUrl;
                            }
                             
                        }
                    }

                    //DefaultURL
                    if(urlType == PlatformActionType.Unkown)
                    {
                        // Any other value that parsed as a Uri is classed as Default, a "url|^|text"
                        // value without the reportaction scheme included; Default handles the
                        // separator.
                        urlType = PlatformActionType.Default;
                    }
                }
              
            }
            // A reportaction value with any host other than flow or url is returned as Default as
            // well.
            return urlType;
        }
    }
}
