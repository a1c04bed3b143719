/*
 * Holds a page template's configuration: NVelocity source text, CSS name, allowed sub-page
 * templates, twenty text slots and ten image slots, each kept in a [WritableValue] field behind a
 * property. Merge renders a Page in two NVelocity passes. The first pass reads the template from a
 * temp file and exposes the page as $page. Its output is written to a second temp file, which is
 * rendered again with $snippet and $siteroot. The first temp file's name is cached in
 * templateTempFileName and cleared whenever NVelocityTemplate changes, so each distinct template
 * text is written to disk once per instance. GetCssClasses fetches the named stylesheet through
 * ContentService and returns the class names it declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NVelocity;
using System.IO;
using System.Text.RegularExpressions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.CMS.Snippet;
namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    [Writable]
    public class PageTemplateData
    {
        /// <summary>
        /// Stores only the file name returned by Path.GetFileName, which is what
        /// TemplateGenerator.GetCodeFromTemplateTempFile is given; it has no [WritableValue] mark,
        /// starts null on a new instance and is reset by the NVelocityTemplate setter.
        /// </summary>
        string templateTempFileName;    //temp file generated in GetTempFileName from the NVelocityTemplate string

        [WritableValue]
        string nVelocityTemplate;
        [WritableValue]
        string cssName;
        [WritableValue]
        bool restrictTemplatesForSubPages;
        [WritableValue]
        string[] templateList;  //template names

        /// <summary>
        /// Text slots are twenty separate fields with their own properties rather than an array, so
        /// adding a slot means a new field and a new property.
        /// </summary>
        [WritableValue]
        PageTemplateText text1;

        [WritableValue]
        PageTemplateText text2;

        [WritableValue]
        PageTemplateText text3;

        [WritableValue]
        PageTemplateText text4;

        [WritableValue]
        PageTemplateText text5;

        [WritableValue]
        PageTemplateText text6;

        [WritableValue]
        PageTemplateText text7;

        [WritableValue]
        PageTemplateText text8;

        [WritableValue]
        PageTemplateText text9;

        [WritableValue]
        PageTemplateText text10;

        [WritableValue]
        PageTemplateText text11;

        [WritableValue]
        PageTemplateText text12;

        [WritableValue]
        PageTemplateText text13;

        [WritableValue]
        PageTemplateText text14;

        [WritableValue]
        PageTemplateText text15;

        [WritableValue]
        PageTemplateText text16;

        [WritableValue]
        PageTemplateText text17;

        [WritableValue]
        PageTemplateText text18;

        [WritableValue]
        PageTemplateText text19;

        [WritableValue]
        PageTemplateText text20;

        /// <summary>
        /// Image slots follow the same pattern with ten fixed fields, image1 to image10.
        /// </summary>
        [WritableValue]
        PageTemplateImage image1;

        [WritableValue]
        PageTemplateImage image2;

        [WritableValue]
        PageTemplateImage image3;

        [WritableValue]
        PageTemplateImage image4;

        [WritableValue]
        PageTemplateImage image5;

        [WritableValue]
        PageTemplateImage image6;

        [WritableValue]
        PageTemplateImage image7;

        [WritableValue]
        PageTemplateImage image8;

        [WritableValue]
        PageTemplateImage image9;

        [WritableValue]
        PageTemplateImage image10;

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public string NVelocityTemplate
        {
            get { return nVelocityTemplate; }
            set {
                // Clearing the cached name only on a real change makes the next Merge write a
                // fresh temp file for the new text; assigning the same text keeps the existing
                // file.
                if (nVelocityTemplate != value)
                    templateTempFileName = null;
                nVelocityTemplate = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public string CssName
        {
            get { return cssName; }
            set { cssName = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public bool RestrictTemplatesForSubPages
        {
            get { return restrictTemplatesForSubPages; }
            set { restrictTemplatesForSubPages = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public String[] TemplateList
        {
            get { return templateList; }
            set { templateList = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text1
        {
            get { return text1; }
            set { text1 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text2
        {
            get { return text2; }
            set { text2 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text3
        {
            get { return text3; }
            set { text3 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text4
        {
            get { return text4; }
            set { text4 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text5
        {
            get { return text5; }
            set { text5 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text6
        {
            get { return text6; }
            set { text6 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text7
        {
            get { return text7; }
            set { text7 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text8
        {
            get { return text8; }
            set { text8 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text9
        {
            get { return text9; }
            set { text9 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text10
        {
            get { return text10; }
            set { text10 = value; }
        }
        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text11
        {
            get { return text11; }
            set { text11 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text12
        {
            get { return text12; }
            set { text12 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text13
        {
            get { return text13; }
            set { text13 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text14
        {
            get { return text14; }
            set { text14 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text15
        {
            get { return text15; }
            set { text15 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text16
        {
            get { return text16; }
            set { text16 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text17
        {
            get { return text17; }
            set { text17 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text18
        {
            get { return text18; }
            set { text18 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text19
        {
            get { return text19; }
            set { text19 = value; }
        }

        [TorveNor.ServiceLayer.Utilities.ExcludeInDescription]
        public PageTemplateText Text20
        {
            get { return text20; }
            set { text20 = value; }
        }

        /// <summary>
        /// Image1 to Image10 carry no ExcludeInDescription attribute, unlike the text slot
        /// properties above.
        /// </summary>
        public PageTemplateImage Image1
        {
            get { return image1; }
            set { image1 = value; }
        }

        public PageTemplateImage Image2
        {
            get { return image2; }
            set { image2 = value; }
        }

        public PageTemplateImage Image3
        {
            get { return image3; }
            set { image3 = value; }
        }

        public PageTemplateImage Image4
        {
            get { return image4; }
            set { image4 = value; }
        }

        public PageTemplateImage Image5
        {
            get { return image5; }
            set { image5 = value; }
        }

        public PageTemplateImage Image6
        {
            get { return image6; }
            set { image6 = value; }
        }

        public PageTemplateImage Image7
        {
            get { return image7; }
            set { image7 = value; }
        }

        public PageTemplateImage Image8
        {
            get { return image8; }
            set { image8 = value; }
        }

        public PageTemplateImage Image9
        {
            get { return image9; }
            set { image9 = value; }
        }

        public PageTemplateImage Image10
        {
            get { return image10; }
            set { image10 = value; }
        }

        //parse the css content into css class
        public string[] GetCssClasses()
        {
            //matches any valid css class
            string cssClassPattern = "(?<!url\\s*\\(.*)(\\.[-]?[_a-zA-Z][_a-zA-Z0-9-]*|[^\\0-\\177]*\\\\[0-9a-f]{1,6}(\\r\\n[ \\n\\r\\t\\f])?|\\\\[^\\n\\r\\f0-9a-f]*)";

            // The pattern has three alternatives, but only the first, a dot followed by an
            // optional hyphen and a letter or underscore, can produce a match beginning with a
            // dot. The negative lookbehind skips any match that has url( earlier on the same line.
            // For example, in ".btn-primary { background: url(img/a.png) } .x{margin:0.5em}" the
            // regex yields ".btn-primary" and ".x". The ".png" is rejected by the lookbehind, and
            // ".5em" fails because a digit follows the dot.
            Regex regex = new Regex(cssClassPattern);

            // The set keeps one copy of each name, however many rules repeat the selector.
            HashSet<string> cssClasses = new HashSet<string>();

            // An empty or null CssName skips the lookup and returns an empty array.
            if (!String.IsNullOrEmpty(this.CssName))
            {
                // Runs under a fresh SystemUserContext rather than any caller's context; a null
                // result also yields an empty array.
                string cssContent = TorveNor.ServiceLayer.Services.CMS.Content.ContentService.Instance.GetCssContent(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), this.CssName);
                if (cssContent != null)
                {
                    MatchCollection matches = regex.Matches(cssContent);

                    foreach (Match match in matches)
                    {
                        // Matches from the escape alternatives never start with a dot and are
                        // dropped here.
                        if (match.Success && !cssClasses.Contains(match.Value) && match.Value.StartsWith("."))
                        {
                            // Stores the name without its dot, so ".btn" becomes "btn".
                            cssClasses.Add(match.Value.TrimStart(new char[] { '.' }));
                        }
                    }                    
                }
            }

            // HashSet enumeration order is unspecified, so the names need not come back in
            // stylesheet order.
            return cssClasses.ToArray();
        }


        public string Merge(Page pageObject)
        {
            VelocityContext context = new VelocityContext();

            // The page becomes $page in the first pass's template.
            context.Put("page", pageObject);

            // Throws if NVelocityTemplate is null and otherwise reuses the cached template file,
            // writing it only on first use after a change.
            String templateTempFile = this.GetTempFileName();

            // Merge physical template with tools and data
            String tempFileName = Path.GetTempFileName();
            // Each call writes a new temp file, removed once the second pass has rendered.
            try
            {
            // The first pass's output is itself treated as template text. Any $snippet or
            // $siteroot references it contains stay literal here, because this context does not
            // define them, and are resolved in the second pass.
            File.WriteAllText(tempFileName, TemplateGenerator.GetCodeFromTemplateTempFile(context, templateTempFile));

            VelocityContext c = new VelocityContext();

            // The second pass gets a new, empty SnippetData as $snippet and the CMS module's
            // SiteRoot setting as $siteroot.
            c.Put("snippet", new SnippetData());
            c.Put("siteroot", ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.CMS.Content.CMSModuleSettings>.GetSettings().SiteRoot);

            // Passes the bare file name, matching how GetTempFileName hands over its cached
            // template file.
            return TemplateGenerator.GetCodeFromTemplateTempFile(c, Path.GetFileName(tempFileName));
            }
            finally
            {
                // Runs even when rendering throws, so the per-call intermediate file never
                // outlives the call; the cached template file is not removed here and is reused by
                // later merges.
                File.Delete(tempFileName);
            }

        }

        /// <summary>
        /// Returns the cached file name, creating the file on first use. Path.GetTempFileName
        /// creates a uniquely named empty file in the system temp folder, which is then overwritten
        /// with the template text.
        /// </summary>
        private String GetTempFileName()
        {
            if (this.NVelocityTemplate == null)
                throw new Exception("template content is null");

            // Only a null cache triggers a write, so repeated merges with unchanged template text
            // share one file.
            if (this.templateTempFileName == null)  //we need to generate a temp file
            {
                String tempFileName = Path.GetTempFileName();
                File.WriteAllText(tempFileName, this.NVelocityTemplate);
                this.templateTempFileName = Path.GetFileName(tempFileName);
            }

            return this.templateTempFileName;

        }

    }
}
