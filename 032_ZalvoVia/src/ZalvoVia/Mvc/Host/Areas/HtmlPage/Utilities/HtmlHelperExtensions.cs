/*
 * Turns designer control settings into HTML and CSS fragments for Razor views. Most helpers are
 * HtmlHelper extensions that never read the helper itself. Image helpers get bytes from raw data,
 * the stored image service or a document rendered as PNG, put them in ImagesCache, and return a
 * loader action URL keyed by control id; plain URLs are returned as given. The size helpers read
 * the same sources to fit the picture into a requested box. Color helpers map named, six-hex or
 * alpha-first eight-hex colors to rgba values, CSS declarations or an SVG gradient. The date and
 * time picker builders assemble nested TagBuilder trees whose ids join fixed prefixes with the
 * model's InstanceId, and the only shared state is the read-only font table.
 */
using System;
using TorveNor.ServiceLayer.Services.Image;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Web;
using System.Web.Mvc;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using System.Web.Optimization;
using TorveNor.ServiceLayer.DataTypes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Security;
using System.Xml.Linq;
using System.Web.Configuration;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public static class HtmlHelperExtensions
    {        
        /// <summary>
        /// Maps a designer font name to a CSS font-family list with fallbacks. Lookup goes through
        /// GetFontStack by exact, case-sensitive key, and a name not listed is used on its own.
        /// </summary>
        private static Dictionary<string, string> fontStack= new Dictionary<string, string>
        {
            {"Arial", "Arial, Helvetica Neue, Helvetica, sans-serif"},
            {"Arial Black", "Arial Black, Arial Bold, Gadget, sans-serif"},
            {"Comic Sans MS", "Comic Sans, Comic Sans MS, Chalkboard, ChalkboardSE-Regular, Marker Felt, Purisa, cursive "},
            {"Courier New", "Courier New, Courier, Lucida Sans Typewriter, Lucida Typewriter, monospace"},
            {"Georgia", "Georgia, Times, Times New Roman, serif"},
            {"Times New Roman", "TimesNewRoman, Times New Roman, Times, Baskerville, Georgia, serif"},
            {"Trebuchet MS", "Trebuchet MS, Lucida Grande, Lucida Sans Unicode, Lucida Sans, Tahoma, sans-serif"},
            {"Verdana", "Verdana, Geneva, sans-serif"},
            {"Lucida Grande", "Lucida Grande, Lucida Sans Unicode, Lucida Sans, Geneva, Verdana, sans-serif"}
        };

        /// <summary>
        /// Lays grid children out as rows of cells for a view to walk. The result holds rows lists,
        /// each with columns entries, and each entry is one of three things: the child whose origin
        /// is that cell, the string "taken" for a cell covered by some child's span, or "empty".
        /// Example: 2 columns and 2 rows, with one child at Column 0, Row 0 and ColumnSpan 2, gives
        /// [[child, "taken"], ["empty", "empty"]]. Column and Row must be non-negative, because
        /// only the upper bounds are checked before indexing.
        /// </summary>
        public static List<List<object>> SortGridChildren(this HtmlHelper html,
            IEnumerable<SilverGridChildInfo> children, int columns, int rows)
        {

            // Indexed as [column, row], so GetUpperBound(0) is the last column and
            // GetUpperBound(1) is the last row.
            object[,] grid = new object[columns, rows];
            //Create blank grid, but empty values as null. We will use a multi-pass sort to accomodate column and row spans
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    grid[c, r] = null;
                }
            }

            //Put all child elements with spans down first.  First we need to put empty values in every cell that a control is
            //Supposed to span
            foreach (var child in children)
            {

                // A span of zero or less still marks one cell, because of Math.Max. Children are
                // handled in input order, so a later child's span can overwrite a cell that holds
                // an earlier child and turn it into "taken".
                for (int ri = 0; ri < Math.Max(1, child.RowSpan); ri++)
                {
                    for (int ci = 0; ci < Math.Max(1, child.ColumnSpan); ci++)
                    {
                        // Dont architecturally allow this to put child items out of the range of the grid columns/rows.
                        if (ci + child.Column > grid.GetUpperBound(0) || ri + child.Row > grid.GetUpperBound(1))
                            continue;

                        // Cells past the last column or row are skipped, so a span that runs off
                        // the edge is clipped instead of throwing.
                        grid[ci + child.Column, ri + child.Row] = "taken";
                    }
                }

                //Now put the actual value where it needs to go
                if (grid.GetUpperBound(0) < child.Column || grid.GetUpperBound(1) < child.Row) continue;

                // The span pass above marked the origin cell "taken", and writing the child here
                // replaces that mark; this is why spans go down first. A child whose origin lies
                // outside the grid is dropped entirely.
                grid[child.Column, child.Row] = child;

            }

            //Re sort grid into a list
            List<List<object>> sortedGrid = new List<List<object>>();
            for (int r = 0; r < rows; r++)
            {
                List<object> colChildren = new List<object>();
                for (int c = 0; c < columns; c++)
                {
                    // Here == between object and string compares references. It matches because
                    // the marker was stored from the same literal, and a child object never equals
                    // it. Null cells become "empty", so the view never sees a null.
                    if (grid[c, r] == "taken")
                    {
                        colChildren.Add("taken"); continue;

                    }
                    else if (grid[c, r] == null)
                        colChildren.Add("empty");
                    else
                        colChildren.Add(grid[c, r]);
                }
                sortedGrid.Add(colChildren);
            }
            return sortedGrid;
        }

        /// <summary>
        /// Method to get the image source for the given image info.
        /// </summary>
        /// <param name="imageid">Need to pass tag id if we need to load the image from service call.</param>
        public static string GetImage(this HtmlHelper html, ImageInfo imageInfo, string imageid = null)
        {
            // The static overload does all the work; this form only makes it callable from a view.
            return GetImage(imageInfo, imageid);
        }

        /// <summary>
        /// Returns the MD5 digest of the ASCII bytes of input as 32 uppercase hex characters, two
        /// per byte from the X2 format. Encoding.ASCII turns characters outside ASCII into '?', so
        /// inputs that differ only in such characters hash alike. A null input makes GetBytes
        /// throw.
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Resolves an ImageInfo to a value usable as an img src. Url images return ImageUrl
        /// unchanged. RawData, StoredImage and Document images have their bytes cached, and a
        /// loader URL is returned instead. A null ImageInfo, an unlisted type, or a missing id, URL
        /// or data all give an empty string.
        /// </summary>
        public static string GetImage(ImageInfo imageInfo, string imageid = null)
        {
            string src = string.Empty;
            #region Setting Image.

            if (imageInfo != null)
            {
                // When the caller gives an id, the cleaned image name is appended to it, so two
                // images on one control get separate cache keys: id ctrl1 with name logo gives
                // ctrl1 followed by the stripped form of logo.
                if (!string.IsNullOrEmpty(imageid) && !string.IsNullOrEmpty(imageInfo.ImageName))
                    imageid += imageInfo.ImageName.StripInvalidCharactersFromVariableName();

                // Without a caller id, the key comes from ImagesCache.GetDefaultImageCacheKey for
                // this ImageInfo.
                if (string.IsNullOrEmpty(imageid))
                    imageid = ImagesCache.GetDefaultImageCacheKey(imageInfo);

                switch (imageInfo.ImageType)
                {
                    case ImageInfoType.RawData:
                        if (imageInfo.RawData != null && imageInfo.RawData.Length > 0)
                        {
                            return GenerateControllerImageLoaderUrl(imageInfo.RawData, imageid);
                        }
                        break;
                    case ImageInfoType.Url:
                        if (!string.IsNullOrWhiteSpace(imageInfo.ImageUrl))
                        {
                            // Only this branch leaves src set; the URL is neither fetched nor
                            // cached.
                            src = imageInfo.ImageUrl;
                        }
                        break;
                    case ImageInfoType.StoredImage:
                        if (!string.IsNullOrWhiteSpace(imageInfo.ImageId))
                        {
                            var imageService = ServiceHolder.ImageService;
                            // Fetches the stored bytes under the current user's context on every
                            // call, then caches them under imageid.
                            var imageInfoByteArr = imageService.GetStoredImageById(UserContextHolder.GetCurrent(),
                                imageInfo.ImageId);

                            return GenerateControllerImageLoaderUrl(imageInfoByteArr, imageid);
                        }
                        break;
                    case ImageInfoType.Document:
                        if (!string.IsNullOrWhiteSpace(imageInfo.DocumentId))
                        {
                            var documentService = ServiceHolder.DocumentService;
                            // The document service converts the document to PNG, and only the
                            // Contents bytes of that result are cached.
                            var imageInfoByteArr = documentService.GetDocumentDataAsPng(UserContextHolder.GetCurrent(), imageInfo.DocumentId).Contents;

                            return GenerateControllerImageLoaderUrl(imageInfoByteArr, imageid);
                        }
                        break;
                }

            }

            #endregion

            return src;
        }

        /// <summary>
        /// For certain image (e.g. urls) we will replace the image with a controller image call with a cache key as the url.
        /// This cache key will be a tag controlid so that the cached image is unique for each control.
        /// </summary>
        /// <param name="imageByteArr">Image bytes array.</param>
        /// <param name="controlId">Control id.</param>
        private static string GenerateControllerImageLoaderUrl(byte[] imageByteArr, string controlId = null)
        {
            string str = System.Text.Encoding.UTF8.GetString(imageByteArr);

            // A given control id is reused as the key, so repeated renders of one control target
            // the same cache entry. Only when none is given is a new 32-character GUID without
            // dashes used, which makes a fresh entry on every call.
            string imgGUID = controlId ?? Guid.NewGuid().ToString().Replace("-", "");
            // The returned URL carries only imgGUID, so whatever serves LoadImageControlImage has
            // to add the same PreviewImg_ prefix to find these bytes.
            ImagesCache.StoreValue("PreviewImg_" + imgGUID, imageByteArr);

            // The id goes into the query string without escaping.
            return $"{Helpers.Helpers.GetInternalPortalBaseURL()}/Action/LoadImageControlImage/?id={imgGUID}";
        }

        /// <summary>
        /// Method to convert a color to RGBA notation, passing the color's alpha channel along as the opacity value
        /// in order for shading to work as expected.
        /// </summary>
        public static string GetRGBAColorForGradient(string colorName)
        {
            // ColorTranslator.FromHtml accepts named colors and # hex forms, and throws on text it
            // cannot parse. Opacity is the alpha byte divided by 255, so alpha 255 gives 1 and
            // alpha 0 gives 0. A null or empty name gives an empty string.
            if (!string.IsNullOrEmpty(colorName))
            {
                var currColor = ColorTranslator.FromHtml(colorName);
                double opacityOfControl = 1.0 / 255 * currColor.A;
                colorName = $"rgba({currColor.R},{currColor.G},{currColor.B},{opacityOfControl})";
            }
            else
            {
                colorName = string.Empty;
            }
            return colorName;
        }

        /// <summary>
        /// Method to convert a color given in 8-hex notation (#AARRGGBB) to 6-hex color notation by removing the two opacity digits.
        /// Other colors are returned unchanged.
        /// e.g. #ffd1d1d1 --> #d1d1d1
        /// </summary>
        public static string GetSixDigitHexColor(this HtmlHelper html, string colorName)
        {
            if (!string.IsNullOrEmpty(colorName))
            {
                // Only a 9-character value containing # is treated as #AARRGGBB; six-hex, short
                // and named colors pass through unchanged. TryParse with HexNumber accepts all
                // eight digits even when the top bit is set (values starting with ff parse to a
                // negative int), so any eight-digit hex passes. The parsed number itself is never
                // used.
                if (colorName.Contains("#") &&
                    colorName.Length == 9)
                {
                    int value;
                    var isConvertedToHex = int.TryParse(colorName.Remove(0, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
                    if (isConvertedToHex)
                    {
                        // Drops the two alpha digits after the #, so #80336699 becomes #336699.
                        colorName = colorName.Remove(1, 2);
                    }
                }
            }
            else
            {
                colorName = string.Empty;
            }

            return colorName;
        }
        
        /// <summary>
        /// Method to return ColorStyle when provided with Control or Label or Button Colors and Opacity.
        /// Colors in 8-hex notation are written as inline RGBA, other colors are written as given.
        /// e.g. rgba(216,216,216,0.5);
        /// </summary>
        public static string GetSixDigitHexColorWithOpacity(this HtmlHelper html, LabelAttributes attributes)
        {
            // attributes and its LabelColor must be non-null. html is never read, which lets
            // GetFontStyleFromLabelAttribute pass null.
            string colorName = attributes.LabelColor.ColorName;
            string defaultColor = string.Empty;
            double opacityOfControl = 1.0;
            if (!string.IsNullOrEmpty(colorName))
            {
                System.Drawing.Color currColor = System.Drawing.Color.Empty;
                // An eight-hex color becomes rgba whose alpha is LabelColor.Opacity divided by
                // 255, shown with one decimal by the n1 format; the alpha digits in the string are
                // ignored. Example: #ff336699 with Opacity 128 gives rgba(51,102,153,0.5);. Any
                // other color is written as given with a trailing semicolon.
                if (colorName.Contains("#") && colorName.Length == 9)
                {
                    currColor = System.Drawing.ColorTranslator.FromHtml(colorName);
                    defaultColor = $"rgba({currColor.R},{currColor.G},{currColor.B},{attributes.LabelColor.Opacity / 255.0:n1});";
                }
                else
                {
                    currColor = System.Drawing.Color.FromName(colorName);
                    defaultColor = $"{colorName};";
                }
            }

            var opacity = string.Empty;
            if (Helpers.Helpers.IsIEBrowser())
            {
                double epsilon = 0.0;
                if (Math.Abs(opacityOfControl - 1) > epsilon)
                {
                    //filter: opacity must be between 0 and 100.
                    opacity = $"filter: alpha(opacity={opacityOfControl * 100});";
                }
            }
            // The color declaration comes first, then the optional filter part. An empty colorName
            // leaves only the filter part, or an empty string.
            return $"{defaultColor}{opacity}";
        }

        /// <summary>
        /// Method to return ColorStyle when provided with Control or Label or Button Colors and Opacity.
        /// </summary>
        public static string GetRGBAColor(this HtmlHelper html, string colorName, double opacity)
        {
            // Wraps the pair in a throwaway LabelAttributes so the eight-hex rule above applies.
            // opacity is on the 0 to 255 scale, because it is divided by 255 there.
            return html.GetSixDigitHexColorWithOpacity(new LabelAttributes {LabelColor = new DesignerColor { ColorName = colorName, Opacity= opacity } });            
        }

        /// <summary>
        /// Method to return ColorStyle when provided with Control or Label or Button Colors and Opacity for SVG image.
        /// </summary>
        public static string GetColorForSVG(this HtmlHelper html, string colorName, double opacity)
        {
            // Returns a complete linearGradient element with id SvgBackColor and a single stop at
            // 100%. A null or empty colorName returns an empty string.
            if (!string.IsNullOrEmpty(colorName))
            {
                string SVGbackgroundColorGradient = @"<linearGradient y2=""100%"" x2=""0%"" y1=""0%"" x1=""0%"" id=""SvgBackColor"">";
                // opacity is on the 0 to 255 scale; 255 gives 1.00 after the 0.00 format.
                double defaultOpacity = (1.0 / 255) * opacity;
                if (colorName.Contains("#") && colorName.Length == 9)
                {
                    // Substrings at 3, 5 and 7 skip the # and the two alpha digits, reading RR, GG
                    // and BB from #AARRGGBB. Example: #ff0080c0 gives red 0, green 128 and blue
                    // 192. A non-hex digit makes Convert.ToInt32 throw FormatException.
                    var red = Convert.ToInt32(colorName.Substring(3, 2), 16);
                    var green = Convert.ToInt32(colorName.Substring(5, 2), 16);
                    var blue = Convert.ToInt32(colorName.Substring(7, 2), 16);
                    // The same opacity appears twice: as the rgba alpha and as stop-opacity.
                    SVGbackgroundColorGradient += $"<stop offset=\"100%\" style=\"stop-color:{$"rgba({red},{green},{blue},{defaultOpacity.ToString("0.00")})"};stop-opacity:{defaultOpacity.ToString("0.00")}\"/>";
                }
                else
                {
                    SVGbackgroundColorGradient += $"<stop offset=\"100%\" style=\"stop-color:{colorName};stop-opacity:{defaultOpacity.ToString("0.00")}\"/>";
                }
                SVGbackgroundColorGradient += "</linearGradient>";
                return SVGbackgroundColorGradient;
            }
            else
            {
                colorName = string.Empty;
                return colorName;
            }
        }

        #region Date Time Picker Extension

        /// <summary>
        /// Extension Method of HTML Helper for Date Picker.
        /// </summary>
        /// <param name="model">Model of DatePickerCell.</param>
        public static MvcHtmlString DecisionsDatePicker<TModel>(this HtmlHelper<TModel> htmlHelper, DatePickerModel model)
        {
            #region Exceptions.
            // Builds the markup bottom-up. Each TagBuilder gets its inner HTML from its children's
            // ToString before the parent is rendered, because ToString captures the tag as it
            // stands at that moment. The final tree is a DatepickContainermain div holding two
            // things: the SilverDatePicker_ field div, whose bordered holder contains the button,
            // input, error icon and two tooltips, and after it the calendar div.
            if (model == null) throw new ArgumentNullException("model");
            #endregion

            #region Declaring Globals
            // Reads HttpContext.Current, so this helper needs a live request. A null
            // ApplicationPath is treated as empty.
            UriBuilder absolute_Url = new UriBuilder(HttpContext.Current.Request.Url.GetComponents
                   (UriComponents.SchemeAndServer, UriFormat.Unescaped))
            {
                Path = System.IO.Path.Combine((HttpContext.Current.Request.ApplicationPath ?? ""), "Content/Images/Buttons/date-combo-icon.png")
            };

            StringBuilder htmlString = new StringBuilder();
            #endregion

            #region Render DatePicker Button Div

            //Intial Styling of Date Picker Button Image.
            TagBuilder datePickerImageDiv = new TagBuilder("Div");
            //Merging Attributes.
            if (model.DatePickerImageDivAttribs != null)
                datePickerImageDiv.MergeAttributes(model.DatePickerImageDivAttribs);
            //Assining Property Id.
            datePickerImageDiv.GenerateId("divimg_" + model.InstanceId);
            // GenerateId above sets the id only when the merged attributes did not already supply
            // one, and replaces characters that are not valid in ids. So an id in
            // DatePickerImageDivAttribs wins over divimg_ plus InstanceId, and the same holds for
            // every GenerateId call below.
            datePickerImageDiv.AddCssClass("datePickerActionButton");
            datePickerImageDiv.AddCssClass("datePickerIcon");

            //Intial Styling of Date Picker Action Button.
            TagBuilder datePickerActionDiv = new TagBuilder("div");
            //Merging Attributes.
            if (model.DatePickerActionDivAttribs != null)
                datePickerActionDiv.MergeAttributes(model.DatePickerActionDivAttribs);
            //Applying Styles.
            datePickerActionDiv.AddCssClass("datePickerActionButton");
            datePickerActionDiv.AddCssClass("silverdatePickerIcon");
            // Attributes.Add throws ArgumentException if DatePickerActionDivAttribs already
            // carried a style key, so that set must leave style out.
            datePickerActionDiv.Attributes.Add("style", "position:absolute; right:0;height:100%;");
            //Assining Property Id.
            datePickerActionDiv.GenerateId("img_" + model.InstanceId);
            // The image div is rendered into the button here, after its classes and id are final.
            datePickerActionDiv.InnerHtml = datePickerImageDiv.ToString();
            #endregion

            #region Render DatePicker CalenderDiv Div

            //Intial Styling of Date Picker frame.
            TagBuilder datePickerCalendarDiv = new TagBuilder("div");
            //Merging attributes.
            if (model.CalenderLoaderDivAttribs != null)
                datePickerCalendarDiv.MergeAttributes(model.CalenderLoaderDivAttribs);
            //Assining Property Id.
            datePickerCalendarDiv.GenerateId("calendar_" + model.InstanceId);
            #endregion

            #region Render DatePicker input Div

            // MergeAttribute keeps an existing value. So name, type, value and placeholder from
            // DatePickerInputAttribs take precedence over DataName, text, DateValue and
            // PlaceHolder below.
            TagBuilder datePickerInput = new TagBuilder("input");
            //Merging Attributes.
            if (model.DatePickerInputAttribs != null)
                datePickerInput.MergeAttributes(model.DatePickerInputAttribs);
            //Merging Attribute of Data Name.
            if (model.DataName != null)
                datePickerInput.MergeAttribute("name", model.DataName);
            //Assining Property Id.
            datePickerInput.GenerateId("date_" + model.InstanceId);
            //Intial Styling of Date Picker Input.
            datePickerInput.MergeAttribute("type", "text");
            // AddCssClass adds both classes to any class already merged from the attributes.
            datePickerInput.AddCssClass("dontAllowSubmitOnEnter datePickerInput");
            //Adding DateTime Value.
            if (!String.IsNullOrEmpty(model.DateValue))
            {
                datePickerInput.MergeAttribute("value", model.DateValue);
            }

            if (!String.IsNullOrEmpty(model.PlaceHolder))
            {
                datePickerInput.MergeAttribute("placeholder", model.PlaceHolder);
            }

            //Intial Styling of Input Parent Div.
            TagBuilder datePickerInputParentDiv = new TagBuilder("div");
            //Merging Attributes.
            if (model.DatePickerInputParentDivAttribs != null)
                datePickerInputParentDiv.MergeAttributes(model.DatePickerInputParentDivAttribs);
            //Applying Styles.
            datePickerInputParentDiv.AddCssClass("silverdatepick");
            // The input is rendered into its wrapper now, so later changes to datePickerInput
            // would not appear.
            datePickerInputParentDiv.InnerHtml = datePickerInput.ToString();
            #endregion

            #region Render Error Div

            //Intial Styling of Error Span.
            TagBuilder errorIconSpan = new TagBuilder("span");

            // The error icon is hidden with an inline display:none and wraps an empty span.
            // Showing it means changing that style on ctrlErrorIcon_ plus InstanceId.
            TagBuilder errorIcon = new TagBuilder("div");
            errorIcon.GenerateId("ctrlErrorIcon_" + model.InstanceId);
            errorIcon.Attributes.Add("style", "display:none");
            errorIcon.InnerHtml = errorIconSpan.ToString();
            #endregion

            #region Render Validation Div

            TagBuilder validationToolTip = new TagBuilder("div");
            //Assining Property Id.]
            validationToolTip.GenerateId("ValidationToolTip_" + model.InstanceId);
            validationToolTip.AddCssClass("NoteToolTip");
            validationToolTip.Attributes.Add("style", "display: none;z-index: 5;max-width: 250px;");

            // The suggestion tooltip is filled below from the same rendered arrow, header and
            // scroll strings as the validation tooltip, so the two share inner markup and differ
            // only in their own id and classes.
            TagBuilder suggestionToolTip = new TagBuilder("div");
            //Assining Property Id.]
            suggestionToolTip.GenerateId("SuggestionToolTip_" + model.InstanceId);
            suggestionToolTip.AddCssClass("SuggestionToolTip datePickerSuggestion");
            suggestionToolTip.Attributes.Add("style", "display: none;z-index: 5;max-width: 250px;");

            //Intial Styling of tool tip Arrow.
            TagBuilder toolTipArrow = new TagBuilder("span");
            toolTipArrow.AddCssClass("spantag toolTipArrow");

            //Intial Styling of Validation Header.
            TagBuilder validationHeader = new TagBuilder("div");
            //Assining Property Id.]
            validationHeader.GenerateId("ValidMessageHeader_" + model.InstanceId);
            validationHeader.Attributes.Add("style", "margin-bottom: 5px;");

            //Intial Styling of Header Text.
            TagBuilder validationHeaderText = new TagBuilder("span");
            //Applying Styles.
            validationHeaderText.AddCssClass("messageHeader");
            validationHeaderText.Attributes.Add("style", "margin-right: 15px;");

            //Intial Styling of Close Button.
            TagBuilder validationCloseAnchor = new TagBuilder("a");
            //Assining Property Id.]
            validationCloseAnchor.GenerateId("ValidationToolTip_CloseButton_" + model.InstanceId);
            //Applying Styles.
            validationCloseAnchor.AddCssClass("validationclose");
            validationCloseAnchor.Attributes.Add("style", "display: inline-block;float: right");

            TagBuilder validationCloseButton = new TagBuilder("span");
            validationCloseButton.AddCssClass("ui-icon ui-icon-closethick");

            //Common Scroll Div Tag Builder.
            TagBuilder commonScrollDiv = new TagBuilder("div");
            //Applying Styles.
            commonScrollDiv.AddCssClass("Commonscroll");
            commonScrollDiv.Attributes.Add("style", "min-height: 60px; max-height: 165px; overflow: auto;");
            TagBuilder validationToolTipLabel = new TagBuilder("label");
            //Applying Styles.
            validationToolTipLabel.AddCssClass("tagNoteText");

            //Assigining Validation inner HTML.
            validationHeader.InnerHtml += validationHeaderText.ToString();
            // Order matters here: header text and close anchor go into the header, and the label
            // goes into the scroll div, before those parents are rendered into the tooltips.
            validationHeader.InnerHtml += validationCloseAnchor.ToString();
            commonScrollDiv.InnerHtml = validationToolTipLabel.ToString();
            // The arrow wraps the same empty span used inside the error icon.
            toolTipArrow.InnerHtml = errorIconSpan.ToString();
            validationToolTip.InnerHtml += toolTipArrow.ToString();
            validationToolTip.InnerHtml += validationHeader.ToString();
            validationToolTip.InnerHtml += commonScrollDiv.ToString();

            // ToString renders again on each call, so the suggestion tooltip gets an identical
            // copy of the arrow, header and scroll markup.
            suggestionToolTip.InnerHtml += toolTipArrow.ToString();
            suggestionToolTip.InnerHtml += validationHeader.ToString();
            suggestionToolTip.InnerHtml += commonScrollDiv.ToString();
            #endregion

            // These are siblings inside the holder, in this order: action button, input wrapper,
            // error icon, validation tooltip and suggestion tooltip.
            htmlString.Append(datePickerActionDiv);
            htmlString.Append(datePickerInputParentDiv);
            htmlString.Append(errorIcon);
            htmlString.Append(validationToolTip);
            htmlString.Append(suggestionToolTip);

            #region Render Main Holder Div.

            TagBuilder holderDiv = new TagBuilder("div");
            //Merging Attributes.
            if (model.DatePickerDivAttribs != null)
                holderDiv.MergeAttributes(model.DatePickerDivAttribs);
            //Initial Styling of holder div.
            holderDiv.AddCssClass("silverdatepick-main defaultBorder");
            // MergeAttribute does not replace, so a style in DatePickerDivAttribs keeps
            // position:relative off the holder. The button, set to position:absolute with right:0,
            // is placed against this holder.
            holderDiv.MergeAttribute("style", "position:relative");
            holderDiv.InnerHtml = htmlString.ToString();


            TagBuilder fielValueDiv = new TagBuilder("div");
            //Merging Attributes.
            if (model.FieldValueDivAttrbs != null)
                fielValueDiv.MergeAttributes(model.FieldValueDivAttrbs);
            //Intial Styling of Field Value Div.
            fielValueDiv.AddCssClass("field-value");
            fielValueDiv.AddCssClass("fielddatePicker");
            //Assining Property Id.]
            fielValueDiv.GenerateId("SilverDatePicker_" + model.InstanceId);
            fielValueDiv.InnerHtml = holderDiv.ToString();



            // The builder is cleared only after holderDiv has captured its content. It is then
            // reused for the outer level: the field div first, then the calendar div, which sits
            // outside the bordered holder.
            htmlString.Clear();
            htmlString.Append(fielValueDiv);
            htmlString.Append(datePickerCalendarDiv);
            TagBuilder mainDiv = new TagBuilder("div");
            //Merging Attributes.
            if (model.MainDivAttrbs != null)
                mainDiv.MergeAttributes(model.MainDivAttrbs);
            //Applying Styles.
            mainDiv.AddCssClass("DatepickContainermain");
            mainDiv.InnerHtml = htmlString.ToString();

            #endregion

            // MvcHtmlString makes Razor write the markup without encoding it again.
            return MvcHtmlString.Create(mainDiv.ToString());
        }


        /// <summary>
        /// Extension Method of Html Helper for Time Picker.
        /// </summary>
        /// <param name="model">Model of TimePickerCell.</param>
        public static MvcHtmlString DecisionsTimePicker<TModel>(this HtmlHelper<TModel> htmlHelper, TimePickerModel model)
        {
            #region Exceptions.
            // Builds a field-value div that wraps the time-picker-holder- div. That holder
            // contains the error block and parentForTimePicker, which in turn holds the clock and
            // the SilverTimePicker row of arrow buttons and input. As in the date picker, children
            // are rendered before their parents, and ids that the merged attributes already supply
            // win over the generated ones.
            if (model == null) throw new ArgumentNullException("model");
            #endregion

            #region Declaring Globals

            StringBuilder htmlString = new StringBuilder();
            #endregion

            #region Rendering Error Div.

            //Intial Styling of Error Span.
            TagBuilder errorText = new TagBuilder("span");
            //Applying Styles.
            errorText.AddCssClass("ui-timepicker-errortext");
            //Assining Property Id.
            errorText.GenerateId("timePickerError_" + model.InstanceId);

            //Intial Styling of Error Parent Div.
            TagBuilder errorParent = new TagBuilder("div");
            if (model.ErrorParentDivAttrbs != null)
                errorParent.MergeAttributes(model.ErrorParentDivAttrbs);
            // The error block starts with the ui-timepicker-error-disabled class, and its
            // timePickerError_ text span is empty.
            errorParent.AddCssClass("ui-timepicker-error-disabled");
            //Assining Property Id.]
            errorParent.GenerateId("tpErrorParentDiv_" + model.InstanceId);
            errorParent.InnerHtml = errorText.ToString();

            //Intial Styling of Time Picker Error Parent.
            TagBuilder timePickerErrorParent = new TagBuilder("div");
            timePickerErrorParent.AddCssClass("time-picker-error-parent");
            timePickerErrorParent.InnerHtml = errorParent.ToString();
            #endregion

            #region Rendering Clock Div.

            //Intial Styling of Clock Span.
            TagBuilder ClockSpan = new TagBuilder("span");
            //Merging Attributes.
            if (model.ClockAttribs != null)
                ClockSpan.MergeAttributes(model.ClockAttribs);
            //Applying Styles.
            ClockSpan.AddCssClass("SilverTimePickerClock");
            //Assining Property Id.
            ClockSpan.GenerateId("clock_" + model.InstanceId);

            //Intial Styling of Clock Parent Div.
            TagBuilder ClockParentDiv = new TagBuilder("div");
            ClockParentDiv.AddCssClass("time-picker-image-parent");
            ClockParentDiv.InnerHtml = ClockSpan.ToString();
            #endregion

            #region Rendering Input Div.

            //Intial Styling of DateTime Input.
            TagBuilder input = new TagBuilder("input");
            //Merging Attributes.
            if (model.InputAttribs != null)
                input.MergeAttributes(model.InputAttribs);

            // MergeAttribute keeps existing values, so a type or name in InputAttribs wins over
            // text and DataName.
            input.MergeAttribute("type", "text");

            if (model.DataName != null)
                input.MergeAttribute("name", model.DataName);

            //Assining Property Id.
            input.GenerateId("time_" + model.InstanceId);

            //Intial Styling of Input Parent Div.
            input.AddCssClass("dontAllowSubmitOnEnter");
            TagBuilder inputParentDiv = new TagBuilder("div");
            inputParentDiv.AddCssClass("FInp-D");
            // The input wrapper takes 87% and the arrow column 12% of the SilverTimePicker row,
            // and that row is 100% minus 23px wide.
            inputParentDiv.Attributes.Add("style", "height:100%;width:87%;");
            inputParentDiv.InnerHtml = input.ToString();

            //Intial Styling of UpArrow Div.
            TagBuilder upArraow = new TagBuilder("div");
            upArraow.AddCssClass("t-arrow arrowt-up");
            //Assining Property Id.]
            upArraow.GenerateId("upArrow_" + model.InstanceId);

            //Intial Styling of DownArrow Div.
            TagBuilder downArraow = new TagBuilder("div");
            downArraow.AddCssClass("t-arrow arrowt-down");
            //Assining Property Id.]
            downArraow.GenerateId("downArrow_" + model.InstanceId);

            //Intial Styling of Arrow Parent Div.
            TagBuilder arrowParent = new TagBuilder("div");
            //Merging Attributes.
            if (model.DownArrowAttribs != null)
                arrowParent.MergeAttributes(model.DownArrowAttribs);
            //Applying Styles.
            arrowParent.AddCssClass("CATB");
            arrowParent.AddCssClass("Display_Content_In_Center");
            // The down arrow's parent takes DownArrowAttribs and the up arrow's parent takes
            // UpArrowAttribs, so each button can be styled on its own.
            arrowParent.InnerHtml = downArraow.ToString();

            TagBuilder upArrowParent = new TagBuilder("div");
            //Merging Attributes.
            if (model.UpArrowAttribs != null)
                upArrowParent.MergeAttributes(model.UpArrowAttribs);
            //Applying Styles.
            upArrowParent.AddCssClass("CATB");
            upArrowParent.AddCssClass("Display_Content_In_Center");
            upArrowParent.InnerHtml = upArraow.ToString();

            //Intial Styling of Input Div.
            TagBuilder inputDiv = new TagBuilder("div");
            inputDiv.AddCssClass("SInp-D");
            inputDiv.Attributes.Add("style", "height:100%;width:12%;");
            // The shared builder is cleared before each level. In the arrow column the up arrow
            // comes first, then the down arrow.
            htmlString.Clear();
            htmlString.Append(upArrowParent);
            htmlString.Append(arrowParent);
            inputDiv.InnerHtml = htmlString.ToString();

            TagBuilder silverTimePickerDiv = new TagBuilder("div");
            silverTimePickerDiv.AddCssClass("SilverTimePicker");
            silverTimePickerDiv.Attributes.Add("style", "height:100%;width:calc(100% - 23px);");
            htmlString.Clear();
            // The arrow column comes before the input wrapper in the markup.
            htmlString.Append(inputDiv);
            htmlString.Append(inputParentDiv);
            silverTimePickerDiv.InnerHtml = htmlString.ToString();

            TagBuilder parentForTimePicker = new TagBuilder("div");
            //Merging Attributes.
            if (model.TimePickerParentDIvAttribs != null)
                parentForTimePicker.MergeAttributes(model.TimePickerParentDIvAttribs);
            //Applying Styles.
            parentForTimePicker.AddCssClass("parentForTimePicker");
            //Assining Property Id.
            parentForTimePicker.GenerateId("parentForTimePicker_" + model.InstanceId);
            // Attributes.Add throws if TimePickerParentDIvAttribs already held a style key, so
            // that set must leave style out.
            parentForTimePicker.Attributes.Add("style", "height:100%;width:100%; display:inline-block");

            htmlString.Clear();
            htmlString.Append(ClockParentDiv);
            htmlString.Append(silverTimePickerDiv);
            parentForTimePicker.InnerHtml = htmlString.ToString();

            TagBuilder timePickerHolderDiv = new TagBuilder("div");
            htmlString.Clear();
            htmlString.Append(timePickerErrorParent);
            htmlString.Append(parentForTimePicker);
            timePickerHolderDiv.GenerateId("time-picker-holder-" + model.InstanceId);
            timePickerHolderDiv.MergeAttribute("style", "height:100%;width:100%;display:inline-block");
            timePickerHolderDiv.InnerHtml = htmlString.ToString();

            #endregion

            #region Render Main Holder Div.

            TagBuilder fielValueDiv = new TagBuilder("div");
            //Merging Attributes.
            if (model.MainDivAttrbs != null)
                fielValueDiv.MergeAttributes(model.MainDivAttrbs);
            //Intial Styling of Field Value Div.
            fielValueDiv.AddCssClass("field-value");
            //Styling to maintain label.
            fielValueDiv.MergeAttribute("style", "height:100%;width:100%;");
            fielValueDiv.InnerHtml = timePickerHolderDiv.ToString();

            #endregion

            // Normal mode writes the start tag, inner HTML and end tag, the same as plain
            // ToString.
            return MvcHtmlString.Create(fielValueDiv.ToString(TagRenderMode.Normal));
        }
        #endregion


        /// <summary>
        /// Method to Get Image Dimension from ImageInfo.
        /// </summary>
        /// <param name="imageInfo">Passing Image Data Info.</param>
        /// <param name="image">Passing Image Data.</param>
        /// <param name="requestedWidth">Width of image to be shown in UI. Passed from PageTransformer.</param>
        /// <param name="requestedHeight">Height of image to be shown in UI. Passed from PageTransformer.</param>
        public static Size GetImageDimension(this HtmlHelper html, ImageInfo imageInfo, int requestedWidth, int requestedHeight, byte[] image = null)
        {
            // Starts from the requested box and replaces it only when image bytes can be obtained;
            // the byte sources match GetImage. The image argument is used only when imageInfo is
            // null.
            Size imageDimension = new Size(requestedWidth, requestedHeight);
            if (imageInfo != null)
            {
                switch (imageInfo.ImageType)
                {
                    case ImageInfoType.RawData:
                        if (imageInfo.RawData != null && imageInfo.RawData.Length > 0)
                        {
                            imageDimension = GetImageSize(imageInfo.RawData, requestedWidth, requestedHeight);
                        }
                        break;
                    case ImageInfoType.Url:
                        if (!string.IsNullOrWhiteSpace(imageInfo.ImageUrl))
                        {
                            // The URL is downloaded synchronously through the default proxy on
                            // every call. Any failure in downloading or decoding falls back to the
                            // requested size.
                            WebClient client = new WebClient();
                            try
                            {
                                client.Proxy = WebRequest.DefaultWebProxy;
                                byte[] imageBinary = client.DownloadData(imageInfo.ImageUrl);
                                imageDimension = GetImageSize(imageBinary, requestedWidth, requestedHeight);
                            }
                            catch (Exception ex)
                            {
                                imageDimension = new Size(requestedWidth, requestedHeight);
                            }
                            finally
                            {
                                client.Dispose(); client = null;
                            }

                        }
                        break;
                    case ImageInfoType.StoredImage:
                        if (!string.IsNullOrWhiteSpace(imageInfo.ImageId))
                        {
                            var imageService = ServiceHolder.ImageService;
                            var imageByteArr = imageService.GetStoredImageById(UserContextHolder.GetCurrent(),
                                imageInfo.ImageId);
                            // Unlike the Url case, errors from the service or from decoding in
                            // GetImageSize are not caught here and reach the caller.
                            imageDimension = GetImageSize(imageByteArr, requestedWidth, requestedHeight);
                        }
                        break;
                    case ImageInfoType.Document:
                        if (!string.IsNullOrWhiteSpace(imageInfo.DocumentId))
                        {
                            var documentService = ServiceHolder.DocumentService;
                            var imageByteArr = documentService.GetDocumentDataAsPng(UserContextHolder.GetCurrent(), imageInfo.DocumentId).Contents;
                            imageDimension = GetImageSize(imageByteArr, requestedWidth, requestedHeight);
                        }
                        break;
                }
            }
            else
            {
                if (image != null)
                {
                    imageDimension = GetImageSize(image, requestedWidth, requestedHeight);
                }
            }

            return imageDimension;
        }

        /// <summary>
        /// Fits the image inside the requested box while keeping its aspect ratio, using the
        /// smaller of the two scale factors; it scales up as well as down. Example: a 400x200 image
        /// in a 100x100 box gives scales 0.25 and 0.5, picks 0.25, and returns 100x50. Null or
        /// empty bytes return the requested size unchanged.
        /// </summary>
        public static Size GetImageSize(byte[] rawImage, int requestedWidth, int requestedHeight)
        {
            if (rawImage != null && rawImage.Length > 0)
            {
                using (var ms = new System.IO.MemoryStream(rawImage))
                {
                    int actualWidth;
                    int actualHeight;
                    // Image.FromStream throws ArgumentException for bytes that are not a readable
                    // image. Only width and height are read, and the image is disposed before the
                    // stream.
                    using (var image = Image.FromStream(ms))
                    {
                        actualWidth = image.Width;
                        actualHeight = image.Height;
                    }
                    var widthScale = ((double)requestedWidth) / ((double)actualWidth);
                    var heightScale = ((double)requestedHeight) / ((double)actualHeight);
                    double imgScale = widthScale < heightScale ? widthScale : heightScale;
                    // Convert.ToInt32 rounds to nearest with ties to even, so 62.5 becomes 62. A
                    // requested side of 0 gives a scale of 0 and a 0x0 result.
                    int requestedHt = Convert.ToInt32(((double)actualHeight) * imgScale);
                    int requestedWt = Convert.ToInt32(((double)actualWidth) * imgScale);

                    return new Size(requestedWt, requestedHt);
                }
            }
            else
            {
                return new Size(requestedWidth, requestedHeight);
            }
        }
        /// <summary>
        /// Method to get Base 64 string for image downloaded from Image URL.
        /// </summary>
        public static string GetBase64StringForImageFromURL(string imageURL)
        {
            // Downloads the whole resource synchronously and returns it as base64, with no check
            // that it is an image. Any exception is swallowed and the empty string is returned,
            // the same as for a blank URL.
            string Base64Str = string.Empty;
            if (!string.IsNullOrWhiteSpace(imageURL))
            {
                WebClient client = new WebClient();
                try
                {
                    client.Proxy = WebRequest.DefaultWebProxy;
                    byte[] imageBinary = client.DownloadData(imageURL);
                    Base64Str = Convert.ToBase64String(imageBinary);
                }
                catch (Exception ex) { }
                finally
                {
                    client.Dispose(); client = null;
                }
            }
            return Base64Str;
        }

        /// <summary>
        /// Method to ignore actions for Regular Action types. 
        /// </summary>
        public static ActionHeader[] DoActionFiltering(ActionHeader[] actions)
        {
            // Only forwards to PageController.DoActionFiltering.
            return PageController.DoActionFiltering(actions);
        }

        public static object GetPrimaryAssignmentActions(string assignmentId)
        {
            var assignmentService = ServiceHolder.AssignmentService;
            // A null result becomes an empty BaseActionType array, so callers can enumerate
            // without a null check; callers must cast the object result.
            return assignmentService.GetPrimaryAssignmentActions(UserContextHolder.GetCurrent(), assignmentId) ?? new BaseActionType[] { };
        }
        
        /// <summary>
        /// Method To setup colors according to type using DesignerColor Class
        /// </summary>
        public static string ConvertToColor(this HtmlHelper html, DesignerColor designerColor, bool IsBorderColor, bool IsBackgroundColor, bool IsFontColor,bool getRawColor=false)
        {
            // The flags are tested in order and the last true one wins, so background plus font
            // gives color. With no flag set, the property name stays empty and the Color case
            // yields a declaration that starts with a bare colon.
            string colortoApply = "";

            if (IsBorderColor)
                colortoApply = "border-color";
            if (IsBackgroundColor)
                colortoApply = "background-color";
            if (IsFontColor)
                colortoApply = "color";

            if (designerColor != null)
            {
                string colorCss = string.Empty;
                switch (designerColor.Type)
                {
                    case (TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Color):
                        // GetRGBAColor already ends its value with a semicolon, and one more is
                        // appended here. Example: #ff336699 at Opacity 255 with the background
                        // flag gives background-color:rgba(51,102,153,1.0);;.
                        colorCss = $"{colortoApply}:{GetRGBAColor(html, designerColor.ColorName, designerColor.Opacity)};";
                        break;
                    case (TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.LinearGradient):
                        // The gradient case ignores colortoApply and takes its declarations whole
                        // from GetStyleForLinearGradientColor. The General and unlisted types give
                        // an empty string.
                        colorCss = Helpers.Helpers.GetStyleForLinearGradientColor(designerColor.GradientDefinition, designerColor.GradientDirection,false, false);
                        break;
                    case (TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.General):
                        break;
                    default:
                        colorCss = string.Empty;
                        break;
                }
                return colorCss;
            }
            else
                return "";
        }
        /// <summary>
        /// Method to return CSS class with styling options for labelAttributes
        /// </summary>
        public static string GetFontStyleFromLabelAttribute(LabelAttributes labelAttributes)
        {
            // Builds one inline CSS string for a label; a null labelAttributes gives an empty
            // string. Example: Arial at size 12, bold only, with no LabelColor yields
            // font-family:Arial, Helvetica Neue, Helvetica,
            // sans-serif;font-size:12px;;font-style:normal;font-weight:bold;text-decoration:none;.
            string fontStyleCss = string.Empty;
            if (labelAttributes != null)
            {
                string CSSLabelColor = string.Empty;
                if (labelAttributes.LabelColor != null)
                {
                    switch (labelAttributes.LabelColor.Type)
                    {
                        case (TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Color):
                            // null stands in for the unread HtmlHelper, and the value returned
                            // already ends in a semicolon.
                            CSSLabelColor = $"color:{GetSixDigitHexColorWithOpacity(null,labelAttributes)}";
                            break;
                        case (TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.LinearGradient):
                            // We should not have background as we are using label
                            CSSLabelColor = Helpers.Helpers.GetStyleForLinearGradientColor(labelAttributes.LabelColor.GradientDefinition, labelAttributes.LabelColor.GradientDirection, true).Replace("border-color", "color");
                            break;
                        case (TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.General):
                            break;
                        default:
                            CSSLabelColor = string.Empty;
                            break;
                    }
                }
                // FontFamily must be non-null, because the dictionary lookup in GetFontStack
                // throws on a null key.
                fontStyleCss =
                    $"font-family:{GetFontStack(labelAttributes.FontFamily)};font-size:{labelAttributes.FontSize}px;{CSSLabelColor};font-style:{(labelAttributes.IsItalic ? "italic" : "normal")};font-weight:{(labelAttributes.IsBold ? "bold" : "normal")};text-decoration:{(labelAttributes.IsUnderlined ? "underline" : "none")};";
            }
            return fontStyleCss;
        }

        /// <summary>
        /// Method to get CSS class to align the image.
        /// </summary>
        public static string GetAlignmentCssClass(LabelAlignment horizontalAlignment, LabelVerticalAlignment verticalAlignment)
        {
            // Enum member names are lowercased, so members named Left and Top would give
            // align-left-top. The stylesheet needs a class for every pair used.
            return $"align-{horizontalAlignment.ToString().ToLower()}-{verticalAlignment.ToString().ToLower()}";
        }

        private static string GetFontStack(string fontFamily)
        {
            // Only an exact key matches. Unknown or differently cased names come back unchanged,
            // as a single family with no fallbacks.
            return fontStack.ContainsKey(fontFamily) ? fontStack[fontFamily] : fontFamily;
        }
        #region Render Layout Properties to be Requested for Materialize.

        /// <summary>
        /// Writes each entry as a data attribute, with underscores in the key turned into hyphens
        /// and the value unquoted. Example: {col_span, 3} gives data-col-span=3 followed by a
        /// space. A null dictionary gives an empty string.
        /// </summary>
        public static string RenderLayoutProperties(this HtmlHelper html, Dictionary<string, object> layoutProperties)
        {
            if (layoutProperties ==null) return string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            foreach (KeyValuePair<string, object> keyValue in layoutProperties)
            {
                // html.Raw only wraps the text, and Append writes it back through ToString, so
                // keys and values go out exactly as built here.
                stringBuilder.Append(html.Raw($"data-{keyValue.Key.Replace('_', '-')}={keyValue.Value} "));
            }
            return stringBuilder.ToString();
        }
        #endregion

        #region Get Clean URL
        /// <summary>
        /// Returns an absolute URI string, or null for blank input or for text that Uri cannot
        /// parse. Relative URLs resolve against GetPortalBaseURL by standard URI rules. If the base
        /// path does not end in a slash, its last segment is replaced, and a url starting with a
        /// slash replaces the whole path.
        /// </summary>
        public static string GetCleanUrl(this HtmlHelper html, string url, bool isRelative)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            try
            {
                Uri uri = isRelative ? new Uri(new Uri(Helpers.Helpers.GetPortalBaseURL()), url) : new Uri(url);
                return uri.AbsoluteUri;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Sanitizes first, then marks the result raw so Razor does not encode it again.
        /// </summary>
        public static IHtmlString RawSanitize(this HtmlHelper html, string value)
        {
            value = StringUtils.SanitizeHtml(value);
            return html.Raw(value);
        }
    }
}
