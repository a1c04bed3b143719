/*
 * Wraps content in a SilverWindow and exposes window options (title, maximize, resize, move,
 * close, auto-focus) as dependency properties that also raise PropertyChanged. The constructor
 * creates the SilverWindow and maps its show and close notifications onto this control's Opening,
 * Opened, Closing and Closed events, and Closing can veto a cancellable close. Content
 * implementing ISilverWindowAwareContent is handed this window, and if it also notifies, its
 * property changes are re-raised here. Each option has two views: the public one returns the
 * effective dependency value, and the explicit ISilverWindowContent one uses only a locally set
 * value, otherwise deferring to the content.
 */
using NorbeTix.UI.Controls.Layers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace NorbeTix.UI.Controls
{
    public class SilverChildWindow : ContentControl, ISilverWindow, ISilverWindowContent, INotifyPropertyChanged
    {
        /// <summary>
        /// AutoFocusContent defaults to true and every other flag to false. Each change callback
        /// re-raises PropertyChanged under the CLR property name.
        /// </summary>
        public static DependencyProperty AutoFocusContentProperty = DependencyProperty.Register( "AutoFocusContent", typeof( bool ), typeof( SilverChildWindow ), new PropertyMetadata( true, OnAutoFocusContentChanged ) );
        public static DependencyProperty CanMaximizeProperty = DependencyProperty.Register( "CanMaximize", typeof( bool ), typeof( SilverChildWindow ), new PropertyMetadata( false, OnCanMaximizeChanged ) );
        public static DependencyProperty CanResizeProperty = DependencyProperty.Register( "CanResize", typeof( bool ), typeof( SilverChildWindow ), new PropertyMetadata( false, OnCanResizeChanged ) );
        public static DependencyProperty CanMoveProperty = DependencyProperty.Register( "CanMove", typeof( bool ), typeof( SilverChildWindow ), new PropertyMetadata( false, OnCanMoveChanged ) );
        public static DependencyProperty CanCloseProperty = DependencyProperty.Register( "CanClose", typeof( bool ), typeof( SilverChildWindow ), new PropertyMetadata( false, OnCanCloseChanged ) );
        /// <summary>
        /// Registered as WindowTitle, the same name its callback reports through PropertyChanged.
        /// </summary>
        public static DependencyProperty TitleProperty = DependencyProperty.Register( "WindowTitle", typeof( string ), typeof( SilverChildWindow ), new PropertyMetadata( null, OnWindowTitleChanged ) );
        protected SilverWindow window = null;
        /// <summary>
        /// NaN in either dimension marks that no size is set, and DefaultWindowSize reports that as
        /// null.
        /// </summary>
        private Size defaultSize = new Size( Double.NaN, Double.NaN );

        public SilverChildWindow()
        {
            // The SilverWindow is created once here; window is protected, so the null checks below
            // only matter if a subclass clears it.
            window = new SilverWindow( this );
            window.BeforeShow += ( s, a ) => OnOpening();
            window.AfterShow += ( s, a ) => OnOpened();
            // CanBeClosed, and with it the public Closing event, runs only when the close can be
            // cancelled; a non-cancellable close skips both and goes ahead.
            window.Closing += ( s, a ) =>
            {
                if( a.CanCancel == true && CanBeClosed() == false )
                    a.Canceled = true;
            };
            window.AfterClose += ( s, a ) => OnClosed();

            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            // The wrapper itself stays out of the tab order, so tabbing moves straight into the
            // content.
            this.IsTabStop = false;

        }

        /// <summary>
        /// Detaches the old content before attaching the new one, so a replaced child stops
        /// forwarding notifications and no longer holds this window.
        /// </summary>
        protected override void OnContentChanged( object oldContent, object newContent )
        {
            base.OnContentChanged( oldContent, newContent );
            if( oldContent is ISilverWindowAwareContent )
            {
                if( oldContent is INotifyPropertyChanged )
                    ( (INotifyPropertyChanged)oldContent ).PropertyChanged -= OnContentPropertyChanged;
                ( (ISilverWindowAwareContent)oldContent ).SetWindow( null );
            }
            if( newContent is ISilverWindowAwareContent )
            {
                if( newContent is INotifyPropertyChanged )
                    ( (INotifyPropertyChanged)newContent ).PropertyChanged += OnContentPropertyChanged;
                ISilverWindowAwareContent content = (ISilverWindowAwareContent)newContent;
                content.SetWindow( this );
            }
        }

        private void OnContentPropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            // Ignores late events from content that has since been replaced, and from content that
            // does not implement ISilverWindowContent. Otherwise it re-raises the same property
            // name, so listeners on this window see, for example, a WindowTitle change that came
            // from the content.
            if( sender != this.Content || !( sender is ISilverWindowContent ) )
                return;

            OnPropertyChanged( args.PropertyName );
        }

        #region Events

        public event EventHandler Closed;
        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler Opening;
        public event EventHandler Opened;

        /// <summary>
        /// Raised after SilverWindow reports the window closed, then the hosting HTML page is
        /// notified. Any failure of that script call, such as the page function being absent, is
        /// swallowed.
        /// </summary>
        private void OnClosed()
        {
            if( Closed != null )
            {
                Closed( this, EventArgs.Empty );
            }
            try
            {
                HtmlPage.Window.Invoke( "onBeforeClosingRunningAction" );
            }
            catch
            { }
        }

        /// <summary>
        /// One CancelEventArgs is shared by every Closing handler, so any handler that sets Cancel
        /// to true vetoes the close. With no handlers the method returns true.
        /// </summary>
        private bool CanBeClosed()
        {
            CancelEventArgs args = new CancelEventArgs();
            args.Cancel = false;
            if( Closing != null )
            {
                Closing( this, args );
            }

            return !args.Cancel;
        }

        /// <summary>
        /// Calls the page function before raising Opening, the reverse of OnClosed, which raises
        /// Closed first. Script errors are ignored so a missing page function cannot block opening.
        /// </summary>
        private void OnOpening()
        {
            try
            {
                HtmlPage.Window.Invoke( "onBeforeRunningAction" );
            }
            catch
            { }

            if( Opening != null )
            {
                Opening( this, EventArgs.Empty );
            }
        }

        private void OnOpened()
        {
            if( Opened != null )
                Opened( this, EventArgs.Empty );
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Fires whatever the value source (local, style or binding). The type check skips any
        /// source that is not a SilverChildWindow.
        /// </summary>
        private static void OnAutoFocusContentChanged( DependencyObject source, DependencyPropertyChangedEventArgs args )
        {
            SilverChildWindow window = source as SilverChildWindow;
            if( window == null ) return;

            window.OnPropertyChanged( "AutoFocusContent" );
        }

        private static void OnCanMaximizeChanged( DependencyObject source, DependencyPropertyChangedEventArgs args )
        {
            SilverChildWindow window = source as SilverChildWindow;
            if( window == null ) return;

            window.OnPropertyChanged( "CanMaximize" );
        }

        private static void OnCanResizeChanged( DependencyObject source, DependencyPropertyChangedEventArgs args )
        {
            SilverChildWindow window = source as SilverChildWindow;
            if( window == null ) return;
            window.OnPropertyChanged( "CanResize" );
        }

        private static void OnCanMoveChanged( DependencyObject source, DependencyPropertyChangedEventArgs args )
        {
            SilverChildWindow window = source as SilverChildWindow;
            if( window == null ) return;

            window.OnPropertyChanged( "CanMove" );
        }

        private static void OnCanCloseChanged( DependencyObject source, DependencyPropertyChangedEventArgs args )
        {
            SilverChildWindow window = source as SilverChildWindow;
            if( window == null ) return;

            window.OnPropertyChanged( "CanClose" );
        }

        private static void OnWindowTitleChanged( DependencyObject source, DependencyPropertyChangedEventArgs args )
        {
            SilverChildWindow window = source as SilverChildWindow;
            if( window == null ) return;

            window.OnPropertyChanged( "WindowTitle" );
        }

        #endregion

        #region ISilverWindow Members

        /// <summary>
        /// Storage lives in the SilverWindow; reads give null and writes are ignored when no window
        /// exists.
        /// </summary>
        public virtual bool? DialogResult
        {
            get { return window == null ? null : window.DialogResult; }
            set { if( window != null ) window.DialogResult = value; }
        }

        public bool IsConfirmed
        {
            // An unset result counts as not confirmed: null gives false.
            get { bool? res = this.DialogResult; return res ?? false; }
        }

        public string WindowTitle
        {
            // A non-null title on this control (local, style or binding) wins. Only when it is
            // null does the content's title apply; with no title set and content titled Settings,
            // the result is Settings.
            get
            {
                string title = (string)GetValue( TitleProperty );
                if( title == null && Content is ISilverWindowContent )
                    return ( (ISilverWindowContent)Content ).WindowTitle;
                else
                    return title;
            }
            set { SetValue( TitleProperty, value ); }
        }

        public bool AutoFocusContent
        {
            get { return (bool)GetValue( AutoFocusContentProperty ); }
            set { SetValue( AutoFocusContentProperty, value ); }
        }
        /// <summary>
        /// Unlike the public property, only a value set locally on this control counts, so a
        /// default or style value is ignored. The content's answer is used next, and true is
        /// returned when neither exists.
        /// </summary>
        bool? ISilverWindowContent.AutoFocusContent
        {
            get
            {
                object value = ReadLocalValue( AutoFocusContentProperty );
                if( value == DependencyProperty.UnsetValue || ( value is bool ) == false )
                {
                    if( this.Content is ISilverWindowContent )
                        return ( (ISilverWindowContent)this.Content ).AutoFocusContent;
                    return true;
                }

                return (bool)value;
            }
        }

        public bool CanMaximize
        {
            get { return (bool)GetValue( CanMaximizeProperty ); }
            set { SetValue( CanMaximizeProperty, value ); }
        }
        /// <summary>
        /// Same lookup as AutoFocusContent, but when there is neither a local value nor
        /// window-aware content the answer is null, leaving the decision to the caller.
        /// </summary>
        bool? ISilverWindowContent.CanMaximize
        {
            get
            {
                object value = ReadLocalValue( CanMaximizeProperty );
                if( value == DependencyProperty.UnsetValue || ( value is bool ) == false )
                {
                    if( this.Content is ISilverWindowContent )
                        return ( (ISilverWindowContent)this.Content ).CanMaximize;
                    return null;
                }

                return (bool)value;
            }
        }

        public bool CanResize
        {
            get { return (bool)GetValue( CanResizeProperty ); }
            set { SetValue( CanResizeProperty, value ); }
        }
        bool? ISilverWindowContent.CanResize
        {
            get
            {
                object value = ReadLocalValue( CanResizeProperty );
                if( value == DependencyProperty.UnsetValue || ( value is bool ) == false )
                {
                    if( this.Content is ISilverWindowContent )
                        return ( (ISilverWindowContent)this.Content ).CanResize;
                    return null;
                }

                return (bool)value;
            }
        }

        public bool CanMove
        {
            get { return (bool)GetValue( CanMoveProperty ); }
            set { SetValue( CanMoveProperty, value ); }
        }
        bool? ISilverWindowContent.CanMove
        {
            get
            {
                object value = ReadLocalValue( CanMoveProperty );
                if( value == DependencyProperty.UnsetValue || ( value is bool ) == false )
                {
                    if( this.Content is ISilverWindowContent )
                        return ( (ISilverWindowContent)this.Content ).CanMove;
                    return null;
                }

                return (bool)value;
            }
        }

        public bool CanClose
        {
            get { return (bool)GetValue( CanCloseProperty ); }
            set { SetValue( CanCloseProperty, value ); }
        }
        bool? ISilverWindowContent.CanClose
        {
            get
            {
                object value = ReadLocalValue( CanCloseProperty );
                if( value == DependencyProperty.UnsetValue || ( value is bool ) == false )
                {
                    if( this.Content is ISilverWindowContent )
                        return ( (ISilverWindowContent)this.Content ).CanClose;
                    return null;
                }

                return (bool)value;
            }
        }

        /// <summary>
        /// Content implementing ISilverWindowContent always decides, even when it returns null and
        /// a size was set here. Otherwise a stored size is returned only when both dimensions are
        /// numbers.
        /// </summary>
        public Size? DefaultWindowSize
        {
            get
            {
                if( this.Content is ISilverWindowContent )
                    return ( (ISilverWindowContent)this.Content ).DefaultWindowSize;

                if( Double.IsNaN( defaultSize.Width ) || Double.IsNaN( defaultSize.Height ) )
                    return null;
                return defaultSize;
            }
            // Assigning null stores the NaN sentinel, which the getter reports back as null.
            protected set { defaultSize = value ?? new Size( Double.NaN, Double.NaN ); }
        }


        public virtual void Show()
        {
            if( window != null )
                window.Show();
        }

        /// <summary>
        /// Only assigns DialogResult; unlike the public Close, it does not call window.Close here.
        /// </summary>
        void ISilverWindow.Close( bool? dialogResult )
        {
            this.DialogResult = dialogResult;
        }

        public void Close()
        {
            if( window != null )
                window.Close();
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Used both by the dependency property callbacks and by content forwarding, so a single
        /// PropertyChanged stream carries changes from either source.
        /// </summary>
        protected void OnPropertyChanged( string propertyName )
        {
            if( PropertyChanged != null )
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }

        #endregion
    }
}
