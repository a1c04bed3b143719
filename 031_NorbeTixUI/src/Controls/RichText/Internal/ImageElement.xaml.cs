/*
 * A content control that stands for an image inside a rich-text document. It converts between an
 * "img" element, taken from XML or from the rich-text HTML model, and its image URI, size and
 * optional link, and it builds the inline shown at design time or at run time. Both SetElement
 * overloads fill the properties through their setters, so the img control follows along.
 * GetElement writes back only the values that are set. The context menu deletes the inline
 * recorded by SetDesignContainer, or opens a property window built by reflection over this object,
 * where PropertyClassification orders and groups the entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using C1.Silverlight.RichTextBox.Documents;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    [ DataMemberAccessorIgnoreParent ]
    public partial class ImageElement: ContentControl, IRichUIElement
    {
        /// <summary>
        /// NaN means no size was given. GetElement leaves NaN values out, and the Image control
        /// treats NaN as automatic size.
        /// </summary>
        private String imageUri            = String.Empty;
        private Double width               = Double.NaN;
        private Double height              = Double.NaN;

        /// <summary>
        /// Null when there is no link. The LinkUri setter stores null for any value it rejects.
        /// </summary>
        private String linkUri;
        private String linkTarget;

        /// <summary>
        /// Private, so every instance comes through the constructors below. They all run
        /// InitializeComponent first, so img exists before the setters touch it.
        /// </summary>
        private ImageElement()
        {
            this.InitializeComponent();
        }

        internal ImageElement( String imageUri, Double width, Double height ): this()
        {
            ImageUri = imageUri;
            ImageWidth = width;
            ImageHeight = height;
        }

        internal ImageElement( XElement element ): this()
        {
            SetElement( element );
        }

        internal ImageElement( C1HtmlElement element ): this()
        {
            SetElement( element );
        }

        #region IPlatformItem Members
        
        public void RunAction()
        {
            // Does nothing when no link was given or LinkUri rejected the value, because the
            // setter stores null in both cases.
            if ( LinkUri == null )
                return;

            System.Windows.Browser.HtmlPage.Window.Navigate( new Uri( LinkUri ), "_blank" );
        }

        public void ShowContextMenu()
        {
            // Delete stays disabled until SetDesignContainer has supplied the inline to remove.
            ContextMenuView menu = new ContextMenuView( new ContextMenuItem( "Delete", OnDeleteMenuItemClick ) {Disabled = this.container == null},
                                                        new ContextMenuItem( "Edit", OnEditMenuItemClick ) );

            menu.AutoCloseMenu = menu.AutoHideMenu = true;
            menu.Highlighted = true;
            menu.HasIcons = true;
            menu.ShowAtRight( this );
        }

        private void OnDeleteMenuItemClick( ContextMenuItem item )
        {
            if ( this.container == null )
                return;

            // The editor is looked up from this control through the provided-stuff lookup. If none
            // is found, nothing is deleted.
            MergeRichTextEditor owner = this.GetProvidedStuff<MergeRichTextEditor>();
            if ( owner == null )
                return;

            owner.DeleteInline( this.container );
        }

        private void OnEditMenuItemClick( ContextMenuItem item )
        {
            ContextEditor editor = new ContextEditor();
            // The window edits this object through reflection, so the properties marked with
            // PropertyClassification below appear grouped as "Image" and "Link".
            editor.SetContextBuilder( new KnownContextBuilder( new ReflectionContextProvider( this ) ) );

            editor.ShowInWindow( "Edit Image Properties" );
        }

        [ PropertyClassification( 0, "Image URI", new[] {"Image"} ) ]
        public String ImageUri
        {
            get { return imageUri; }
            set
            {
                if ( imageUri == value )
                    return;

                // The bitmap is built before the field is stored. A null or relative value makes
                // new Uri throw, which leaves imageUri and the shown image unchanged.
                img.Source = new BitmapImage( new Uri( value ) );
                imageUri = value;
            }
        }

        [ PropertyClassification( 1, "Image width", new[] {"Image"} ) ]
        public Double ImageWidth
        {
            get { return width; }
            set
            {
                // The equality check skips work when the value is unchanged. NaN never equals NaN,
                // so setting NaN always goes through.
                if ( width == value )
                    return;

                width = value;
                this.img.Width = width;
            }
        }

        [ PropertyClassification( 2, "Image height", new[] {"Image"} ) ]
        public Double ImageHeight
        {
            get { return height; }
            set
            {
                if ( height == value )
                    return;

                height = value;
                // The size is pushed straight to the img control, so the editor view resizes at
                // once.
                this.img.Height = height;
            }
        }

        [ PropertyClassification( 0, "Link URI", new[] {"Link"} ) ]
        public String LinkUri
        {
            get { return linkUri; }
            set
            {
                if ( linkUri == value )
                    return;

                Uri uri;
                // Only absolute URIs without a script scheme are kept. A relative path, a script
                // scheme, an empty string or null all store null.
                if ( !Uri.TryCreate( value, UriKind.Absolute, out uri )
                     || uri.Scheme == "javascript" || uri.Scheme == "vbscript" || uri.Scheme == "data" )
                {
                    linkUri = null;
                }
                else
                {
                    linkUri = value;
                }
            }
        }

        [ PropertyClassification( 1, "Link Window", new[] {"Link"} ) ]
        public String LinkTarget
        {
            get { return linkTarget; }
            set
            {
                if ( linkTarget == value )
                    return;

                linkTarget = value;
            }
        }
        #endregion

        #region IRichUIElement Members

        internal void SetElement( C1HtmlElement element )
        {
            // Quietly ignores anything that is not an img element, whereas the XElement overload
            // throws.
            if ( element == null || element.Name != "img" )
                return;

            if (element.Attributes.ContainsKey("src")) ImageUri = element.Attributes["src"];
            // Double.Parse throws on a non-numeric size such as "100px" and follows the current
            // culture.
            if (element.Attributes.ContainsKey("width") ) ImageWidth = Double.Parse( element.Attributes["width"] );
            if (element.Attributes.ContainsKey("height")) ImageHeight = Double.Parse( element.Attributes["height"] );
            // linkHref goes through the LinkUri filter, so a script or relative link arrives as
            // null.
            if (element.Attributes.ContainsKey("linkHref")) LinkUri = element.Attributes["linkHref"];
            if (element.Attributes.ContainsKey("linkTarget")) linkTarget = element.Attributes["linkTarget"];
        }

        public void SetElement( XElement element )
        {
            // The element name is compared to "img" with no namespace, so a namespaced img is
            // rejected.
            if ( element == null || element.Name != "img" )
                throw new InvalidOperationException( "Invalid element type." );

            XAttribute attrib = element.Attribute( "src" );
            if ( attrib != null )
                ImageUri = attrib.Value;

            attrib = element.Attribute( "width" );
            if ( attrib != null )
                ImageWidth = Double.Parse( attrib.Value );

            attrib = element.Attribute( "height" );
            if ( attrib != null )
                ImageHeight = Double.Parse( attrib.Value );

            attrib = element.Attribute( "linkHref" );
            if ( attrib != null )
                LinkUri = attrib.Value;

            attrib = element.Attribute( "linkTarget" );
            if ( attrib != null )
                linkTarget = attrib.Value;
        }

        /// <summary>
        /// Uses the same attribute names that SetElement(XElement) reads, which allows a round
        /// trip. Each attribute is written only when set: a width of NaN leaves out "width", and a
        /// rejected link leaves out "linkHref".
        /// </summary>
        public XElement GetElement()
        {
            XElement element = new XElement( "img" );

            if ( !String.IsNullOrWhiteSpace( imageUri ) )
                element.SetAttributeValue("src", imageUri);
            if ( !Double.IsNaN( width ) )
                element.SetAttributeValue( "width", width);
            if ( !Double.IsNaN( height ) )
                element.SetAttributeValue( "height", height);

            if ( !String.IsNullOrWhiteSpace( linkUri ) )
                element.SetAttributeValue( "linkHref", linkUri );
            if ( !String.IsNullOrWhiteSpace( linkTarget ) )
                element.SetAttributeValue( "linkTarget", linkTarget);

            return element;
        }

        /// <summary>
        /// Builds a new Image control for the document rather than reusing img. A null or invalid
        /// imageUri is swallowed by the catch, leaving an image with no source instead of throwing.
        /// </summary>
        public C1Inline GetRuntimeView()
        {
            C1Hyperlink  link = null;

            Image wpfImage = new Image();
            wpfImage.HorizontalAlignment = HorizontalAlignment.Left;
            wpfImage.VerticalAlignment = VerticalAlignment.Center;

            wpfImage.Width = ImageWidth;
            wpfImage.Height = ImageHeight;

            try
            {
                wpfImage.Source = new BitmapImage( new Uri( imageUri ) );
            }
            catch 
            { }
           
            C1Inline          imageInline = new C1InlineUIContainer() { Content = wpfImage };

            if ( link != null )
            {
                link.Inlines.Add( imageInline );
                return link;
            }
            
            return imageInline;
        }

        /// <summary>
        /// The inline that hosts this element in the design document. It is set through
        /// SetDesignContainer, and Delete acts on it.
        /// </summary>
        private C1Inline container;
        public void SetDesignContainer( C1Inline container )
        {
            this.container = container;
        }

        /// <summary>
        /// Builds the same image inline as GetRuntimeView, with the same size and the same
        /// swallowed URI errors.
        /// </summary>
        public C1Inline GetDesignTimeView()
        {
            Image wpfImage = new Image();
            wpfImage.HorizontalAlignment = HorizontalAlignment.Left;
            wpfImage.VerticalAlignment = VerticalAlignment.Center;

            wpfImage.Width = ImageWidth;
            wpfImage.Height = ImageHeight;
            
            try
            {
                wpfImage.Source = new BitmapImage(new Uri( imageUri ));
            }
            catch
            { }

            C1Inline imageInline = new C1InlineUIContainer() { Content = wpfImage };
            
            return imageInline;
        }

        #endregion
    }
}
