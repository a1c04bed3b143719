/*
 * Builds the editing data for an existing page template by copying a PageTemplateData into the
 * inherited PageTemplateInfo fields. The constructor first counts content areas and files with the
 * two static helpers. It then stores the template body as UTF-8 bytes and copies the CSS name and
 * the sub-page template settings. Last, it copies name, required flag and type for up to twenty
 * text areas, and name, width, height and required flag for up to ten images. Slots that are null
 * in the template are skipped, so the inherited values for them stay as they were.
 */
using System;
using System.Text;
using TorveNor.ServiceLayer.Services.CMS.Templates;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    /// <summary>
    /// This data structure is used to define the information needed when editing an existing template.
    /// </summary>
    class EditPageTemplateInfo : PageTemplateInfo
    {
        /// <summary>
        /// Constructor to create from a template, and update the areas based on the areas in the template
        /// </summary>
        public EditPageTemplateInfo(PageTemplateData template)
        {
            // Set the number of content areas and files
            NumberOfContentAreas = CalcNumberOfAreas(template);
            // CalcNumberOfAreas, called just above, has already thrown ArgumentNullException for a
            // null template, so the dereferences below run only when a template is present.
            NumberOfFiles = CalcNumberOfFiles(template);
            // A null NVelocityTemplate becomes an empty string and so an empty byte array, never a
            // null Content. UTF-8 uses more than one byte for non-ASCII characters, so "é" becomes
            // two bytes.
            this.Content = System.Text.Encoding.UTF8.GetBytes( template.NVelocityTemplate ?? "" );
            // The CSS name, sub-page restriction flag and template list are assigned directly, so
            // a null in the template stays null here and is not given a default.
            CssDataName = template.CssName;
            RestrictTemplatesForSubPages = template.RestrictTemplatesForSubPages;
            TemplateList = template.TemplateList;

            // Set the names of the content areas
            if ( template.Text1 != null )
            {
                // Each text slot is copied only when it is present. Copying does not depend on
                // NumberOfContentAreas, so a gap such as Text2 null with Text3 set still fills
                // Area3 while the count stays 1.
                Area1Name = template.Text1.Name;
                Area1Required = template.Text1.Required;
                Area1Type = template.Text1.Type;
            }
            if ( template.Text2 != null )
            {
                Area2Name = template.Text2.Name;
                Area2Required = template.Text2.Required;
                Area2Type = template.Text2.Type;
            }
            if ( template.Text3 != null )
            {
                Area3Name = template.Text3.Name;
                Area3Required = template.Text3.Required;
                Area3Type = template.Text3.Type;
            }
            if ( template.Text4 != null )
            {
                Area4Name = template.Text4.Name;
                Area4Required = template.Text4.Required;
                Area4Type = template.Text4.Type;
            }
            if ( template.Text5 != null )
            {
                Area5Name = template.Text5.Name;
                Area5Required = template.Text5.Required;
                Area5Type = template.Text5.Type;
            }
            if ( template.Text6 != null )            
            {
                Area6Name = template.Text6.Name;
                Area6Required = template.Text6.Required;
                Area6Type = template.Text6.Type;
            }
            if ( template.Text7 != null )
            {
                Area7Name = template.Text7.Name;
                Area7Required = template.Text7.Required;
                Area7Type = template.Text7.Type;
            }
            if ( template.Text8 != null )
            {
                Area8Name = template.Text8.Name;
                Area8Required = template.Text8.Required;
                Area8Type = template.Text8.Type;
            }
            if ( template.Text9 != null )
            {
                Area9Name = template.Text9.Name;
                Area9Required = template.Text9.Required;
                Area9Type = template.Text9.Type;
            }
            // Slots 10 to 20 follow the same pattern. Adding a slot means extending this chain,
            // the matching AreaN fields and CalcNumberOfAreas together, or the count and the
            // copied fields will disagree.
            if ( template.Text10 != null )
            {
                Area10Name = template.Text10.Name;
                Area10Required = template.Text10.Required;
                Area10Type = template.Text10.Type;
            }
            if ( template.Text11 != null )
            {
                Area11Name = template.Text11.Name;
                Area11Required = template.Text11.Required;
                Area11Type = template.Text11.Type;
            }
            if ( template.Text12 != null )
            {
                Area12Name = template.Text12.Name;
                Area12Required = template.Text12.Required;
                Area12Type = template.Text12.Type;
            }
            if ( template.Text13 != null )
            {
                Area13Name = template.Text13.Name;
                Area13Required = template.Text13.Required;
                Area13Type = template.Text13.Type;
            }
            if ( template.Text14 != null )
            {
                Area14Name = template.Text14.Name;
                Area14Required = template.Text14.Required;
                Area14Type = template.Text14.Type;
            }
            if ( template.Text15 != null )
            {
                Area15Name = template.Text15.Name;
                Area15Required = template.Text15.Required;
                Area15Type = template.Text15.Type;
            }
            if ( template.Text16 != null )
            {
                Area16Name = template.Text16.Name;
                Area16Required = template.Text16.Required;
                Area16Type = template.Text16.Type;
            }
            if ( template.Text17 != null )
            {
                Area17Name = template.Text17.Name;
                Area17Required = template.Text17.Required;
                Area17Type = template.Text17.Type;
            }
            if ( template.Text18 != null )
            {
                Area18Name = template.Text18.Name;
                Area18Required = template.Text18.Required;
                Area18Type = template.Text18.Type;
            }
            if ( template.Text19 != null )
            {
                Area19Name = template.Text19.Name;
                Area19Required = template.Text19.Required;
                Area19Type = template.Text19.Type;
            }
            // Text20 is the last slot; CalcNumberOfAreas returns its maximum of 20 only when this
            // slot and every slot before it are set.
            if ( template.Text20 != null )
            {
                Area20Name = template.Text20.Name;
                Area20Required = template.Text20.Required;
                Area20Type = template.Text20.Type;
            }

            // Set the names, widths and heights of the file areas
            if ( template.Image1 != null )
            {
                // Image slots carry a width and height as well as a name and required flag, and
                // are copied the same way; an absent image leaves its File fields unchanged.
                File1Name = template.Image1.Name;                
                File1Width = template.Image1.Width;
                File1Height = template.Image1.Height;
                File1Required = template.Image1.Required;
            }
            if ( template.Image2 != null )
            {                
                File2Name = template.Image2.Name;
                File2Width = template.Image2.Width;
                File2Height = template.Image2.Height;
                File2Required = template.Image2.Required;
            }
            if ( template.Image3 != null )
            {
                File3Name = template.Image3.Name;
                File3Width = template.Image3.Width;
                File3Height = template.Image3.Height;
                File3Required = template.Image3.Required;
            }
            if ( template.Image4 != null )
            {
                File4Name = template.Image4.Name;
                File4Width = template.Image4.Width;
                File4Height = template.Image4.Height;
                File4Required = template.Image4.Required;
            }
            if ( template.Image5 != null )
            {
                File5Name = template.Image5.Name;
                File5Width = template.Image5.Width;
                File5Height = template.Image5.Height;
                File5Required = template.Image5.Required;
            }
            if ( template.Image6 != null )
            {
                File6Name = template.Image6.Name;
                File6Width = template.Image6.Width;
                File6Height = template.Image6.Height;
                File6Required = template.Image6.Required;
            }
            if ( template.Image7 != null )
            {
                File7Name = template.Image7.Name;
                File7Width = template.Image7.Width;
                File7Height = template.Image7.Height;
                File7Required = template.Image7.Required;
            }
            if ( template.Image8 != null )
            {
                File8Name = template.Image8.Name;
                File8Width = template.Image8.Width;
                File8Height = template.Image8.Height;
                File8Required = template.Image8.Required;
            }
            if ( template.Image9 != null )
            {
                File9Name = template.Image9.Name;
                File9Width = template.Image9.Width;
                File9Height = template.Image9.Height;
                File9Required = template.Image9.Required;
            }
            // Image10 is the last slot read here, which matches the cap of 10 returned by
            // CalcNumberOfFiles.
            if ( template.Image10 != null )
            {
                File10Name = template.Image10.Name;
                File10Width = template.Image10.Width;
                File10Height = template.Image10.Height;
                File10Required = template.Image10.Required;
            }
        }

        #region Util methods
        /// <summary>
        /// Method to figure out how many content areas there are in a template
        /// </summary>
        private static int CalcNumberOfAreas( PageTemplateData data )
        {
            // The constructor calls this method first, so this guard makes a null template fail at
            // once with ArgumentNullException, not with a NullReferenceException further on.
            if ( data == null )
                throw new ArgumentNullException( "data" );

            // Returns the index of the first missing slot, so the count covers only the unbroken
            // run from Text1. Text1 to Text3 set with Text4 null gives 3; Text1 null gives 0
            // whatever follows; all twenty set gives 20.
            if ( data.Text1 == null )
                return 0;
            else if ( data.Text2 == null )
                return 1;
            else if ( data.Text3 == null )
                return 2;
            else if ( data.Text4 == null )
                return 3;
            else if ( data.Text5 == null )
                return 4;
            else if ( data.Text6 == null )
                return 5;
            else if ( data.Text7 == null )
                return 6;
            else if ( data.Text8 == null )
                return 7;
            else if ( data.Text9 == null )
                return 8;
            else if ( data.Text10 == null )
                return 9;
            else if ( data.Text11 == null )
                return 10;
            else if ( data.Text12 == null )
                return 11;
            else if ( data.Text13 == null )
                return 12;
            else if ( data.Text14 == null )
                return 13;
            else if ( data.Text15 == null )
                return 14;
            else if ( data.Text16 == null )
                return 15;
            else if ( data.Text17 == null )
                return 16;
            else if ( data.Text18 == null )
                return 17;
            else if ( data.Text19 == null )
                return 18;
            else if ( data.Text20 == null )
                return 19;
            else
                return 20;
        }

        /// <summary>
        /// Method to figure out how many files there are in a template
        /// </summary>
        private static int CalcNumberOfFiles( PageTemplateData data )
        {
            // The same null guard as the area count. The constructor never reaches it with null,
            // because CalcNumberOfAreas throws first.
            if ( data == null )
                throw new ArgumentNullException( "data" );

            // The same first-gap rule over Image1 to Image10: Image1 and Image2 set with Image3
            // null gives 2, and the result is at most 10.
            if ( data.Image1 == null )
                return 0;
            else if ( data.Image2 == null )
                return 1;
            else if ( data.Image3 == null )
                return 2;
            else if ( data.Image4 == null )
                return 3;
            else if ( data.Image5 == null )
                return 4;
            else if ( data.Image6 == null )
                return 5;
            else if ( data.Image7 == null )
                return 6;
            else if ( data.Image8 == null )
                return 7;
            else if ( data.Image9 == null )
                return 8;
            else if ( data.Image10 == null )
                return 9;
            else
                return 10;
        }
        #endregion
    }
}
