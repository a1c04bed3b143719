/*
 * A content control that stands for a hyperlink in a rich-text document. It holds a label, a
 * target window and a URI, or, for HTML links carrying "peId" or "peType", an entity id and class
 * name instead. It reads from an "a" element in XML or in the rich-text HTML model and writes an
 * "a" element back. It builds inlines for design view and run time, plus a plain Hyperlink whose
 * command passes entity links to LinkElementCommand. The setters keep the XAML link control in
 * step. A left click or RunAction opens the URI in a new window, and the context menu deletes the
 * hosting inline or opens a property editor built by reflection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;
using C1.Silverlight.RichTextBox.Documents;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Forms;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    [ DataMemberAccessorIgnoreParent ]
    public partial class LinkElement: ContentControl, IRichUIElement
    {
        private String label;
        private String targetName;
        private String navigateUri;
        /// <summary>
        /// Filled in only by SetElement(C1HtmlElement) for entity links and read only by
        /// BuildVisual. XML reading and GetElement do not include it.
        /// </summary>
        private String entityId;
        private String entityClassName;

        internal LinkElement()
        {
            this.InitializeComponent();
        }

        internal LinkElement( XElement element )
            : this()
        {
            SetElement( element );
        }

        internal LinkElement( C1HtmlElement element )
            : this()
        {
            SetElement( element );
        }

        #region IPlatformItem Members

        public void RunAction()
        {
            // Null when the setter rejected the value or none was set, so only absolute,
            // non-script URIs are opened.
            if ( NavigateUri == null )
                return;

            System.Windows.Browser.HtmlPage.Window.Navigate( new Uri( NavigateUri ), "_blank" );
        }

        /// <summary>
        /// True when a click on the hyperlink has something to do: either a URI, or a command such
        /// as the one BuildVisual sets for entity links.
        /// </summary>
        public static Boolean IsRunnable( Hyperlink visual )
        {
            return ( visual != null && ( visual.NavigateUri != null || visual.Command != null) );
        }

        public void ShowContextMenu()
        {
            // Delete is disabled until SetDesignContainer has given this element its hosting
            // inline.
            ContextMenuView menu = new ContextMenuView( new ContextMenuItem( "Delete", OnDeleteMenuItemClick ) { Disabled = this.container == null },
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

            MergeRichTextEditor owner = this.GetProvidedStuff<MergeRichTextEditor>();
            if ( owner == null )
                return;

            owner.DeleteInline( this.container );
        }

        private void OnEditMenuItemClick( ContextMenuItem item )
        {
            ContextEditor editor = new ContextEditor();
            // The editor reflects over this object, so Label, Target URI and Target Window appear
            // in the order their PropertyClassification gives.
            editor.SetContextBuilder( new KnownContextBuilder( new ReflectionContextProvider( this ) ) );

            editor.ShowInWindow( "Edit Link Properties" );
        }
        #endregion
        #region Properties

        [ PropertyClassification( 0, "Label", new[] {"Link"} ) ]
        public String Label
        {
            get { return label; }
            set
            {
                if ( label == value )
                    return;

                label = value;
                // Replaces the link control's content. A blank label shows "n/a" on the control,
                // while the field keeps the blank value.
                link.Inlines.Clear(); link.Inlines.Add( !String.IsNullOrWhiteSpace( label ) ? label : "n/a" );
            }
        }

        [ PropertyClassification( 2, "Target Window", new[] {"Link"} ) ]
        public String TargetName
        {
            get { return targetName; }
            set
            {
                if ( targetName == value )
                    return;

                targetName = value;
                link.TargetName = targetName;
            }
        }

        [ PropertyClassification( 1, "Target URI", new[] {"Link"} ) ]
        public String NavigateUri
        {
            get { return navigateUri; }
            set
            {
                if ( navigateUri == value )
                    return;

                Uri uri;
                // Only absolute URIs without a script scheme are accepted. Anything else, including a
                // relative path, clears both the button's target and the stored value.
                if ( !Uri.TryCreate( value, UriKind.Absolute, out uri ) || IsScriptScheme( uri ))
                {
                    link.NavigateUri = null;
                    navigateUri = null;
                }
                else
                {
                    // The parsed Uri goes to the link control, while the original string is kept
                    // for GetElement and RunAction.
                    link.NavigateUri = uri;
                    navigateUri = value;
                }
            }
        }
        #endregion
        #region IRichUIElement Members

        internal void SetElement( C1HtmlElement element )
        {
            if ( element == null )
                return;

            if ( element.Name != "a" )
                return;

            // Only the first direct text child becomes the label, so text inside nested child
            // elements is not read.
            C1HtmlText text = element.Children.OfType<C1HtmlText>().FirstOrDefault();
            if ( text != null )
                Label = text.Text;

            // An entity link skips href and target, so NavigateUri and TargetName keep whatever
            // they held before.
            if (IsPlatformEntityLink(element))
            {
                if (element.Attributes.ContainsKey("peId")) 
                    entityId = element.Attributes["peId"];
                if (element.Attributes.ContainsKey("peType")) 
                    entityClassName = element.Attributes["peType"];
            }
            else
            {
                if (element.Attributes.ContainsKey("href")) 
                    NavigateUri = element.Attributes["href"];
                if (element.Attributes.ContainsKey("target")) 
                    TargetName = element.Attributes["target"];
            }
        }

        internal Inline BuildVisual()
        {
            // Returns null when no label has been set, for example after the parameterless
            // constructor with nothing assigned.
            if ( Label == null )
                return null;

            
            Hyperlink visual = new Hyperlink();
            
            visual.SetValue(Inline.ForegroundProperty, ThemeManager.Instance.GetBrushByKey("Common.Link.OnDefaultText"));

            if ( Label != null )
                visual.Inlines.Add( Label );

            if ( NavigateUri != null )
                visual.NavigateUri = new Uri( NavigateUri );

            if ( TargetName != null )
                visual.TargetName = TargetName;

            // Both entity values are needed. The hyperlink itself is the parameter because
            // LinkElementCommand needs a TextElement to find the click position, and its
            // CanExecute returns false otherwise.
            if ( entityId != null && entityClassName != null )
            {
                visual.Command = new LinkElementCommand(entityId, entityClassName);
                visual.CommandParameter = visual;
            }

            return visual;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // A click already handled by the base class or a child is left alone. Otherwise the
            // link runs, and marking the event handled stops it bubbling to the containers.
            if (e.Handled)
                return;

            RunAction();
            e.Handled = true;
        }

        public void SetElement( XElement element )
        {
            if ( element == null || element.Name != "a" )
                throw new InvalidOperationException( "Invalid element type." );

            // element.Value joins all descendant text, so any markup inside the a element is
            // flattened into the label.
            this.Label = element.Value;    //<a>BLA-BLA-BLA</a>

            XAttribute attrib = element.Attribute( "target" );
            if ( attrib != null )
                this.TargetName = attrib.Value;

            attrib = element.Attribute( "href" );
            if ( attrib != null )
                this.NavigateUri = attrib.Value;
        }

        public XElement GetElement()
        {
            XElement element = new XElement( "a" );

            if ( !String.IsNullOrWhiteSpace( targetName ) )
                element.SetAttributeValue( "target", targetName );
            if ( !String.IsNullOrWhiteSpace( navigateUri ) )
                element.SetAttributeValue( "href", navigateUri );
            // The label is stored as element text. A null label becomes empty text, which
            // SetElement(XElement) reads back as an empty label that shows "n/a".
            element.Value = label ?? String.Empty;

            return element;
        }

        public C1Inline GetRuntimeView()
        {
            // A null navigateUri makes new Uri throw, and the catch leaves a link with only a
            // label and a target window. The entity id and class are carried into neither this
            // view nor the design view.
            C1Hyperlink  link = new C1Hyperlink();
            link.TargetName = targetName;

            try
            {
                link.NavigateUri = new Uri( navigateUri );
            }
            catch 
            { }

            link.Inlines.Add( new Run() { Text = label } );

            return link;
        }

        /// <summary>
        /// The inline that hosts this element in the design document. It is set by
        /// SetDesignContainer and removed by Delete.
        /// </summary>
        private C1Inline container;
        public void SetDesignContainer( C1Inline container )
        {
            this.container = container;
        }

        /// <summary>
        /// Builds the same hyperlink as GetRuntimeView, with the same swallowed URI errors.
        /// </summary>
        public C1Inline GetDesignTimeView()
        {
            C1Hyperlink link = new C1Hyperlink();
            link.TargetName = targetName;

            try
            {
                link.NavigateUri = new Uri( navigateUri );
            }
            catch
            { }

            link.Inlines.Add( new Run() { Text = label } );

            return link;
        }

        private Boolean IsPlatformEntityLink( C1HtmlElement element )
        {
            return element.Attributes.ContainsKey( "peId" ) || element.Attributes.ContainsKey( "peType" );
        }

        private static Boolean IsScriptScheme( Uri uri )
        {
            // Lowercasing makes mixed-case schemes such as "JavaScript" match as well.
            String scheme = uri.Scheme.ToLowerInvariant();
            return scheme == "javascript" || scheme == "vbscript" || scheme == "data";
        }
        #endregion
    }
}
