using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using System.Windows.Threading;
using NorbeTix.UI.Controls;


namespace NorbeTix.UI.Themes
{
    /// <summary>
    /// DependencyObject class containing Theme attached properties and methods to manage Theme of the application.
    /// ThemeManager class manages Theme for the application and provides attached properties to set style and template from Theme for the controls.
    /// It refers to the loaded Theme definition storage for the definition of style and template.
    /// User can set style and template from the loaded Theme definition storage to the controls using StyleKey and TemplateKey attached properties.
    /// User can get CurrentTheme property from ThemeManager instance to modify the Theme in runtime.
    /// </summary>
	public class ThemeManager : DependencyObject
    {
		static ThemeManager instance = null;
        #region Constructor
        /// <summary>
        /// Initializes a new instance of ThemeManager.
        /// </summary>
		public ThemeManager()
        {
            purgeTimer = new DispatcherTimer();
            purgeTimer.Interval = TimeSpan.FromSeconds(2);
            purgeTimer.Tick += new EventHandler(purgeTimer_Tick);
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
		public static ThemeManager Instance
		{
			// The lock makes lazy creation produce one instance even if the getter is reached from
			// two threads.
			get
			{
                lock (syncObject)
                {
                    if (instance == null)
                    {
                        instance = new ThemeManager();
                    }
                }
				return instance;
			}
		}

        void purgeTimer_Tick(object sender, EventArgs e)
        {
            // One-shot timer: it stops itself and is restarted only by new registrations or a
            // theme refresh.
            purgeTimer.Stop();
            PurgeExpiredReferences(monitoredElements);
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Represents flavour token to complete flavour.
        /// </summary>
        internal const string FLAVOUR_TOKEN = "_On";

        /// <summary>
        /// Empty object to lock the current thread
        /// </summary>
        private static Object syncObject = new Object();
        /// <summary>
        /// Weak references let themed controls be collected; entries whose target is gone are
        /// purged on the timer.
        /// </summary>
        static List<WeakReference> monitoredElements = new List<WeakReference>(1);

        DispatcherTimer purgeTimer;
        private static string currentThemeName;
        #endregion

        #region Public Properties

        #region Theme property definitions
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached("Theme", typeof(String), typeof(ThemeManager), null);

        public static readonly DependencyProperty StyleKeyProperty = DependencyProperty.RegisterAttached("StyleKey", typeof(String), typeof(ThemeManager),
            new PropertyMetadata(null, new PropertyChangedCallback(OnStyleKeyPropertyChanged)));
        
        public static readonly DependencyProperty TemplateKeyProperty = DependencyProperty.RegisterAttached("TemplateKey", typeof(String), typeof(ThemeManager),
            new PropertyMetadata(null, new PropertyChangedCallback(OnTemplateKeyPropertyChanged)));

        public static readonly DependencyProperty FlavourProperty = DependencyProperty.RegisterAttached("Flavour", typeof(Background), typeof(ThemeManager),
            new PropertyMetadata(Background.Unset, new PropertyChangedCallback(OnFlavourChanged)));

		public static readonly DependencyProperty ImageKeyProperty = DependencyProperty.RegisterAttached("ImageKey", typeof(String), typeof(ThemeManager),
            new PropertyMetadata(null, new PropertyChangedCallback(OnImageKeyPropertyChanged)));

        public static readonly DependencyProperty CurrentThemeProperty = DependencyProperty.Register("CurrentTheme", typeof(String), typeof(ThemeManager),
            new PropertyMetadata(null, new PropertyChangedCallback(OnCurrentThemeChanged)));

        #endregion
        #endregion

		#region TheApp themeService implementation
        /// <summary>
        /// Constructor
        /// Attach event handlers to ThemeLoaded and ThemesInitalized to respond to the changes in ThemeDefinition.
        /// </summary>
        static ThemeManager()
        {
            ThemeDefinition.ThemeLoaded += OnThemeDefinitionLoaded;
            ThemeDefinition.ThemesInitalized += OnThemeDefinitionInitialized;
            if (ThemeDefinition.IsInitialized)
            {
                // If definitions were initialized before this type was first used, the initialized
                // event has already passed, so the first theme is applied here.
                SetCurrentTheme(Instance, ThemeDefinition.Themes[0]);
            }
        }

        /// <summary>
        /// Since ThemeManager is dependent on ThemeDefinition, CurrentTheme is set to the initial theme which is set in ThemeDefinition when ThemeDefinition is initialized.
        /// </summary>
        /// <param name="themeName"></param>
		static void OnThemeDefinitionInitialized(String themeName)
		{
            SetCurrentTheme(Instance, themeName);
		}

        /// <summary>
        /// Everytime ThemeDefinition changes the theme, ThemeManager refreshes the CurrentTheme.
        /// Refresh will reset all the resource properties defined by ThemeManager to the controls in the application.
        /// </summary>
        /// <param name="themeName"></param>
        static void OnThemeDefinitionLoaded(String themeName)
        {
            // The name is stored before refreshing because every lookup in the update methods
            // reads it.
            currentThemeName = themeName;
            UpdateThemeForMonitoredElements();
        }
        #endregion

        #region Theme Property getters and setters
        /// <summary>
        /// ThemeProperty setter
        /// Given theme name will be set to the specified control.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="themeName"></param>
        public static void SetTheme(DependencyObject obj, String themeName)
        {
            obj.SetValue(ThemeProperty, themeName);
        }

        /// <summary>
        /// ThemeProperty getter
        /// Theme specified in a control will be returned.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>String type theme name</returns>
        public static String GetTheme(DependencyObject obj)
        {
            return (String)obj.GetValue(ThemeProperty);
        }
        #endregion

        #region StyleKey Property getters and setters
        /// <summary>
        /// StyleKeyProperty setter
        /// StyleKey is part of a 'key' used to link to a style defined in ThemeDefinition
        /// It will be set to the specified control.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="styleKey"></param>
        public static void SetStyleKey(DependencyObject obj, String styleKey)
        {
            if (string.IsNullOrEmpty(styleKey))
            {
                // A new WeakReference never equals the stored ones, so this Remove finds nothing;
                // tracking is cleared only by purging collected elements.
                monitoredElements.Remove(new WeakReference(obj));
                obj.ClearValue(StyleKeyProperty);
            }
            else
            {
                obj.SetValue(StyleKeyProperty, styleKey);
            }
		}

        /// <summary>
        /// StyleProperty getter
        /// StyleKey specified in a control will be returned.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>String type StyleKey</returns>
        public static String GetStyleKey(DependencyObject obj)
        {
            return (String)obj.GetValue(StyleKeyProperty);
        }

        /// <summary>
        /// Event handler for StyleKeyProperty changes.
        /// When StyleKey is set to the control, 
        /// it waits until the control is loaded and then call UpdateFrameworkElementStyle method.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnStyleKeyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)obj).Loaded += OnFrameworkElementLoaded;
            // Applied immediately and again on Loaded, because flavour and inherited Theme depend
            // on ancestors that exist only after the element joins the tree.
            UpdateFrameworkElementStyle((FrameworkElement)obj, (String)e.NewValue);
        }
        #endregion
        #region TemplateKey Property getters and setters
        /// <summary>
        /// TemplateKeyProperty setter
        /// TemplateKeyis part of a 'key' used to link to a template defined in ThemeDefinition
        /// TemplateKey will be set to the specified control.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="styleKey"></param>
        public static void SetTemplateKey(DependencyObject obj, String styleKey)
        {
            if (string.IsNullOrEmpty(styleKey))
            {
                monitoredElements.Remove(new WeakReference(obj));
                obj.ClearValue(TemplateKeyProperty);
            }
            else
            {
                obj.SetValue(TemplateKeyProperty, styleKey);
            }
        }

        /// <summary>
        /// TemplateProperty getter
        /// TemplateKey specified in a control will be returned.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>String type TemplateKey</returns>
        public static String GetTemplateKey(DependencyObject obj)
        {
            return (String)obj.GetValue(TemplateKeyProperty);
        }

        /// <summary>
        /// Event handler for TemplateKeyProperty changes.
        /// When TemplateKey is set to the control, 
        /// it calls UpdateControlTemplate to update the template of the control.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnTemplateKeyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            UpdateControlTemplate((Control)obj, (String)e.NewValue);
		}
        #endregion
        #region Flavour Property getters and setters
        /// <summary>
        /// FlavourProperty getter
        /// Flavour specified in a control will be returned.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Background type Flavour</returns>
		public static Background GetFlavour(DependencyObject obj)
		{
			return (Background)obj.GetValue(FlavourProperty);
		}

        /// <summary>
        /// FlavourProperty setter
        /// Flavour will be set to the specified control.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
		public static void SetFlavour(DependencyObject obj, Background value)
		{
			obj.SetValue(FlavourProperty, value);
		}

        /// <summary>
        /// Event handler for FlavourProperty changes.
        /// When Flavour is set to the control,
        /// calls UpdateFrameworkElementStyle to update the theme.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
		private static void OnFlavourChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			UpdateFrameworkElementStyle((FrameworkElement)obj, GetStyleKey(obj));

			// Content or panel children may not have their visual children yet, so their subtree
			// is restyled on their first size change when the template has been built.
			if (obj is ContentControl && ((ContentControl)obj).Content is FrameworkElement)
				((FrameworkElement)((ContentControl)obj).Content).SizeChanged += OnFrameworkElementLayoutUpdated;
			else if (obj is Panel)
			{
				foreach (UIElement element in ((Panel)obj).Children)
				{
					if (element is FrameworkElement)
						((FrameworkElement)element).SizeChanged += OnFrameworkElementLayoutUpdated;
				}
			}
		}
        #endregion

        #region ImageKey Property getters and setters
        /// <summary>
        /// ImageKeyProperty setter
        /// ImageKey will be set to the specified control.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="imageKey"></param>
        public static void SetImageKey(DependencyObject obj, String imageKey)
        {
			if (string.IsNullOrEmpty(imageKey))
			{
				monitoredElements.Remove(new WeakReference(obj));
				obj.ClearValue(ImageKeyProperty);
			}
			else
			{
				obj.SetValue(ImageKeyProperty, imageKey);
			}
        }

        /// <summary>
        /// ImageKeyProperty getter
        /// ImageKey specified in a control will be returned.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>String type ImageKey</returns>
        public static String GetImageKey(DependencyObject obj)
        {
            return (String)obj.GetValue(ImageKeyProperty);
        }

        /// <summary>
        /// Event handler for ImageKeyProperty changes.
		/// When ImageKey is set to the image, 
		/// it calls UpdateImageSource to update the ImageSource in the image control.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
		private static void OnImageKeyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			UpdateImageSource((Image)obj, (String)e.NewValue);
		}
        #endregion

        #region Get Theme value methods

		/// <summary>
		/// Returns image from the current loaded Theme. 
		/// The given key must correspond to a resource in the current Theme. 
		/// </summary>
		/// <param name="imageKey">Key to the theme resource</param>
		/// <returns></returns>
		public String GetThemedImageByKey(String imageKey)
		{
			return ThemeDefinition.GetResource<String>(currentThemeName, imageKey);
		}

        /// <summary>
        /// Returns brush from the current loaded Theme. 
        /// The given key must correspond to a resource in the current Theme. 
        /// </summary>
		/// <param name="brushKey">Key for the theme lib</param>
        /// <returns></returns>
		public Brush GetBrushByKey(String brushKey)
		{
			return ThemeDefinition.GetResource<Brush>(currentThemeName, brushKey);
		}

		public BrushesCollection GetBrushesCollectionByKey(String key)
		{
			return ThemeDefinition.GetResource<BrushesCollection>(currentThemeName, key);
		}
		
		#endregion

		#region Current Theme Property getters and setters
		
		/// <summary>
        /// CurrentTheme property setter
        /// The current tehem name will be set to the specified control.
		/// </summary>
        /// <param name="obj"></param>
        /// <param name="themeName"></param>
		public static void SetCurrentTheme(DependencyObject obj, String themeName)
		{
			obj.SetValue(CurrentThemeProperty, themeName);
		}

        /// <summary>
        /// CurrentTheme property getter
        /// The current tehem name specified in a control will be returned.
        /// </summary>
        /// <param name="obj"></param>
		/// <returns>String type theme name</returns>
		public static String GetCurrentTheme(DependencyObject obj)
		{
			return (String)obj.GetValue(CurrentThemeProperty);
		}

        /// <summary>
        /// Event handler for CurrentThemeProperty changes.
        /// When user changes the Theme using CurrentTheme property, 
        /// ThemeDefinition will called LoadThemeDefinition to load the theme definition from the storage.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
		public static void OnCurrentThemeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
            String value = (String)e.NewValue;
			// Already loaded themes switch at once; otherwise loading is requested and the switch
			// happens when ThemeLoaded fires.
			if (ThemeDefinition.LoadedThemes.Contains(value))
			{
				OnThemeDefinitionLoaded(value);
			}
            else
            {
                ThemeDefinition.LoadThemeDefinition(value);
            }
		}
		#endregion

        #region Public methods

        /// <summary>
        /// Gets and sets CurrentTheme 
        /// </summary>
        public String CurrentTheme
        {
            get
            {
                return (string)GetValue(CurrentThemeProperty);
            }
            set
            {
                // Skips setting an equal name so the change callback does not reload or refresh
                // for nothing.
                if (this.CurrentTheme != value)
                {
                    SetValue(CurrentThemeProperty, value);
                }
            }
        }

        /// <summary>
        /// GetTemplate gets the template for the given key from the current loaded Theme. The given key must correspond to a resource in the current Theme.
        /// </summary>
        /// <param name="templateKey"></param>
        /// <returns></returns>
		public ControlTemplate GetTemplate(String templateKey)
		{
			return ThemeDefinition.GetResource<ControlTemplate>(currentThemeName, templateKey);
		}

        /// <summary>
        /// GetStyle gets the Style for the given key from the current loaded Theme. The given key must correspond to a resource in the current Theme.
        /// </summary>
        /// <param name="styleKey"></param>
        /// <returns></returns>
		public Style GetStyle(String styleKey)
		{
			return ThemeDefinition.GetResource<Style>(currentThemeName, styleKey);
		}

        /// <summary>
        /// Gets the value of a given Theme double constant for the given key from the current loaded Theme. The given key must correspond to a resource in the current Theme.
        /// </summary>
        /// <param name="key">Key to double constant</param>
        /// <returns>Double value of specified key</returns>
        public double GetThemeDouble(String key)
        {
            return ThemeDefinition.GetThemeDouble(currentThemeName, key);
        }

		/// <summary>
		/// Gets the value given Theme definition key from the current loaded Theme than returns it as string.
		/// </summary>
		/// <param name="key">Key to theme definition entry</param>
		/// <returns>String value of the theme key</returns>
		public string GetThemeString(string key)
		{
			return ThemeDefinition.GetResource<string>(currentThemeName, key);
		}

        /// <summary>
        /// Returns a value indicating if an item with the given key exists in the current Theme definition document.
        /// </summary>
        /// <param name="key">Key to the Theme definition item</param>
        /// <returns>Value indicating if the item exists</returns>
        public bool IsKeyDefined(string key)
        {
            return ThemeDefinition.IsKeyDefined(currentThemeName, key);
        }

        /// <summary>
        /// Reloads the theme definition of the current Theme.
        /// </summary>
        public void Refresh()
        {
            ThemeDefinition.LoadThemeDefinition(CurrentTheme);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Unsubscribes first so the style is reapplied only on the first load.
        /// </summary>
        private static void OnFrameworkElementLoaded(Object sender, RoutedEventArgs e)
		{
            if (!(sender is FrameworkElement))
                return;

			FrameworkElement element = (FrameworkElement)sender;
            element.Loaded -= OnFrameworkElementLoaded;

			String styleKey = GetStyleKey(element);

			UpdateFrameworkElementStyle(element, styleKey);
			
		}

		/// <summary>
		/// Handler detaches itself so each subscription refreshes the subtree once; the walk is
		/// depth-first over the visual tree using an explicit stack.
		/// </summary>
		private static void OnFrameworkElementLayoutUpdated(Object sender, SizeChangedEventArgs e)
		{
			// So why do we do this rather than simply listening to LayoutUpdated directly? In order
			// to ensure that all child elements get their theme styles applied if/when the layout changes,
			// even if the user's code is setting the Style property directly and doesn't rely on the
			// StyleKey property.
			if (!(sender is FrameworkElement))
				return;

			FrameworkElement element = (FrameworkElement)sender;
			element.SizeChanged -= OnFrameworkElementLayoutUpdated;

			Stack<DependencyObject> elements = new Stack<DependencyObject>();
			elements.Push(element);

			while (elements.Count > 0)
			{
				DependencyObject current = elements.Pop();

				if (current is FrameworkElement)
				{
					String styleKey = GetStyleKey(current);

					if (!String.IsNullOrEmpty(styleKey))
					{
						UpdateFrameworkElementStyle((FrameworkElement)current, styleKey);
					}
				}

				for (Int32 childIndex = 0; childIndex < VisualTreeHelper.GetChildrenCount(current); childIndex++)
				{
					elements.Push(VisualTreeHelper.GetChild(current, childIndex));
				}
			}
		}

        /// <summary>
        /// Resolves the theme from the element's ancestors first; only when none sets Theme is the
        /// current theme used, and only then is the element tracked for later theme switches.
        /// </summary>
        private static void UpdateFrameworkElementStyle(FrameworkElement element, String styleKey)
        {
            String theme = LookupTheme(element);
            Boolean isDefaultTheme = false;
            Style style = null;

			if (String.IsNullOrEmpty(theme))
			{
				theme = currentThemeName;
				isDefaultTheme = true;
			}

            // If an explicit style key was defined then store the element for
            // modification when Theme changes. Otherwise that is the only
            // purpose of this weak reference container.
            //
            if(isDefaultTheme && null != styleKey)
            {
                AddToMonitoredDependendecyObjects(element);
            }

            if (null != styleKey)
                style = ThemeDefinition.GetResource<Style>(theme, styleKey, GetElementFlavour(element));


            // A null style leaves the element's existing Style untouched rather than clearing it.
            if (style != null)
            {
                Boolean success = false;
                // Assigning a style whose TargetType does not match the element throws; the error
                // is shown instead of propagating out of a property-change callback.
                try
                {
                    element.Style = style;
                    success = true;
                }
                catch (Exception ex)
                {
                    SilverErrorPopup.ShowException("Error in theme",
                        String.Format("Cannot apply style with key {0} on {1}", styleKey, (element).GetType()), ex);
                }

                // Now that things have stabalized store the element when the style
                // was derived from the default Theme name. If CurrentTheme is reset
                // at some point the element will have to be restablized.
                //
                if (isDefaultTheme && success)
                {
                    AddToMonitoredDependendecyObjects(element);
                }
            }
        }

        private static void UpdateControlTemplate(Control control, String templateKey)
        {
            String theme = LookupTheme(control);
            Boolean isDefaultTheme = false;
            ControlTemplate template = null;

			if (String.IsNullOrEmpty(theme))
			{
				theme = currentThemeName;
				isDefaultTheme = true;
			}

			// If an explicit template key was defined then store the element for
			// modification when Theme changes. Otherwise that is the only
			// purpose of this weak reference container.
			//
			if(isDefaultTheme && null != templateKey)
            {
                AddToMonitoredDependendecyObjects(control);
            }

            if (null != templateKey)
                template = ThemeDefinition.GetResource<ControlTemplate>(theme, templateKey);
            
            // Unlike styles, a missing or null key assigns a null template, which clears any
            // template the control had.
            try
	        {
		        control.Template = template;
	        }
	        catch (Exception ex)
	        {
		        SilverErrorPopup.ShowException("Error in theme", 
                    String.Format("Cannot apply template with key {0} on {1}", templateKey, control.GetType()), ex);
	        }
        }

		private static void UpdateImageSource(Image image, String imageKey)
		{
			if (null == image) return;

			String theme = LookupTheme(image);
			Boolean isDefaultTheme = false;
			String uri = null;

			if (String.IsNullOrEmpty(theme))
			{
				theme = currentThemeName;
				isDefaultTheme = true;
			}

			// If an explicit image key was defined then store the element for
			// modification when Theme changes. Otherwise that is the only
			// purpose of this weak reference container.
			//
			if (isDefaultTheme && null != imageKey)
			{
				AddToMonitoredDependendecyObjects(image);
			}

			// The resource value is used as a relative URI; a missing key yields null and the Uri
			// constructor throws.
			if (null != imageKey)
			{
				uri = ThemeDefinition.GetResource<String>(theme, imageKey);
				image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.Relative));
			}
		}

        private static void UpdateThemeForMonitoredElements()
        {
            lock (syncObject)
            {
                // Iterates by index under the lock; targets already collected come back as null
                // and are skipped by UpdateId.
                for (int i = 0; i < monitoredElements.Count; i++)
                {
                    UpdateId(monitoredElements[i].Target);

                }
                // Restarting the timer debounces purging: expired weak references are removed only
                // after two quiet seconds with no refresh or new registration.
                if (Instance.purgeTimer.IsEnabled) Instance.purgeTimer.Stop();
                Instance.purgeTimer.Start();
            }

        }

        /// <summary>
        /// Reapplies every key an element carries. A TemplateKey on a non-Control or an ImageKey on
        /// a non-Image element makes the cast throw here.
        /// </summary>
        private static void UpdateId(Object child)
        {
            FrameworkElement element = child as FrameworkElement;

            if (null == element)
                return;

            {
                String styleKey = GetStyleKey(element);

                if (null != styleKey)
                {
                    UpdateFrameworkElementStyle(element, styleKey);
                }

                String templateKey = GetTemplateKey(element);

                if (null != templateKey)
                {
                    UpdateControlTemplate((Control)element, templateKey);
                }

				String imageKey = GetImageKey(element);

				if (null != imageKey)
				{
					UpdateImageSource((Image)element, imageKey);
				}
            }
        }

        /// <summary>
        /// Walks up the visual tree and returns the nearest explicitly set Flavour, so a
        /// container's flavour applies to all descendants without their own.
        /// </summary>
        private static Background GetElementFlavour(DependencyObject reference)
        {
            for (DependencyObject current = reference; current != null; current = VisualTreeHelper.GetParent(current))
            {
                Background flavour = GetFlavour(current);

                if (flavour != Background.Unset)
                    return flavour;
            }

            return Background.Unset;
        }

        /// <summary>
        /// Linear duplicate check keeps each element registered once; equality is tested against
        /// live targets only.
        /// </summary>
        private static void AddToMonitoredDependendecyObjects(DependencyObject obj)
        {
            bool found;
            lock (syncObject)
            {
                found = false;
                foreach (WeakReference weakRef in monitoredElements)
                {

                    if ((weakRef.Target != null) && (weakRef.Target.Equals(obj)))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    monitoredElements.Add(new WeakReference(obj));
                    if (Instance.purgeTimer.IsEnabled) Instance.purgeTimer.Stop();
                    Instance.purgeTimer.Start();
                }
            }
        }

        /// <summary>
        /// Removes in place without advancing the index after a removal, so consecutive dead
        /// entries are all dropped.
        /// </summary>
        private static void PurgeExpiredReferences(List<WeakReference> elements)
        {
            int i = 0;
            while (i < elements.Count)
            {
                Object target = elements[i].Target;

                if (null == target)
                {
                    elements.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
		#endregion

		/// <summary>
		/// Recurses to the root; an element not yet in the visual tree has no parent and falls back
		/// to the current theme.
		/// </summary>
		private static String LookupTheme(DependencyObject obj)
		{
			if (null != obj.GetValue(ThemeProperty)) 
				return (String)obj.GetValue(ThemeProperty);
			else if (null != VisualTreeHelper.GetParent(obj)) 
				return LookupTheme(VisualTreeHelper.GetParent(obj));
			else
				return null;
		}
	}
}
