/*
 * Keeps an editable copy of one theme's colors, gradients, brushes, images and size defaults in
 * observable collections built from a ThemeData, and assembles a new ThemeData from them through
 * the ThemeData property. Brushes refer to colors and gradients by name. Changing a color or
 * gradient therefore refreshes each brush that names it, and the CanRemove methods report whether
 * a name is still referenced. Resource strings of the form {StaticResource key} are reduced to a
 * key by GetKey and resolved against the Colors collection. Desktop, mobile and slate profiles are
 * edited through view models behind a composite editor context, and each completed edit copies
 * them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties.Attributes;

namespace NorbeTix.UI.Themes
{
	public sealed class ThemeEditorContext
	{
		/// <summary>
		/// The source theme data is kept so that Fonts, which have no editable collection here, can
		/// be read by ThemeFonts and passed into the rebuilt ThemeData.
		/// </summary>
		private ThemeData themeData;

		private ObservableCollection<SilverThemeColor> colors;
		private ObservableCollection<SilverThemeGradient> gradients;
		private ObservableCollection<SilverThemeBrush> brushes;
		private ObservableCollection<ThemeImage> images;
		private ObservableCollection<ThemeDefault> defaults;

		/// <summary>
		/// Each device profile is held twice: as plain data returned to callers, and as a view
		/// model that the editor context edits and that is read back after each completed edit.
		/// </summary>
		private ThemeDeviceProfile _desktopDefaults;
		private ThemeDeviceProfileViewModel _desktopDefaultsViewModel;

		private ThemeDeviceProfile _mobileDefaults;
		private ThemeDeviceProfileViewModel _mobileDefaultsViewModel;

		private ThemeDeviceProfile _slateDefaults;
		private ThemeDeviceProfileViewModel _slateDefaultsViewModel;

        /// <summary>
        /// The delegate is stored in a field so that the same instance that was attached can later
        /// be removed from a sender.
        /// </summary>
        private ContextProviderEditCompleteEventHandler _themeDeviceEditorContextCompleteHandler;
		public ThemeEditorContext ()
			: this( null, false )
		{
		}

		public ThemeEditorContext ( ThemeData themeData )
			: this( themeData, false )
		{
		}

		/// <summary>
		/// isReadOnly is only stored for callers to read through IsReadOnly.
		/// </summary>
		public ThemeEditorContext ( ThemeData themeData, bool isReadOnly )
		{
			this.themeData = themeData;
			this.IsReadOnly = isReadOnly;

			// With null theme data, no collection, profile or DevicesEditorContext is created, so
			// these stay null.
			if ( themeData != null )
			{
				colors = new ObservableCollection<SilverThemeColor>();
				// Colors and gradients are loaded sorted by name, while brushes, images and
				// defaults keep their source order. Null Brushes, Images or Defaults become empty
				// arrays, but Colors and Gradients get no such guard.
				foreach ( ThemeColor themeColor in themeData.Colors
					.OrderBy( tc => tc.Name ) )
				{
					colors.Add( new SilverThemeColor( this, themeColor ) );
				}

				gradients = new ObservableCollection<SilverThemeGradient>();
				foreach ( ThemeGradient themeGradient in themeData.Gradients
					.OrderBy( tg => tg.Name ) )
				{
					gradients.Add( new SilverThemeGradient( this, themeGradient ) );
				}

				brushes = new ObservableCollection<SilverThemeBrush>();
				foreach ( ThemeBrush themeBrush in themeData.Brushes ?? new ThemeBrush[ 0 ] )
				{
					brushes.Add( new SilverThemeBrush( this, themeBrush ) );
				}

				images = new ObservableCollection<ThemeImage>();
				foreach ( ThemeImage themeImage in themeData.Images ?? new ThemeImage[ 0 ] )
				{
					images.Add( themeImage );
				}

	            // Defaults must be filled before the profiles, because the fallback profiles and
	            // all three view models are given this collection.
	            defaults = new ObservableCollection<ThemeDefault>();
	            foreach ( var themeDefault in themeData.Defaults ?? new ThemeDefault[0] )
	            {
		            defaults.Add( themeDefault );
	            }
	            
	            // When the theme stores no profile for a device, one is built from the defaults
	            // collection instead.
	            _desktopDefaults = themeData.DesktopDefaults ?? ThemeDeviceProfileViewModel.GetDefaultThemeDeviceProfile( defaults );
	            _desktopDefaultsViewModel = new ThemeDeviceProfileViewModel(_desktopDefaults, defaults);

	            _mobileDefaults = themeData.MobileDefaults ?? ThemeDeviceProfileViewModel.GetDefaultThemeDeviceProfile( defaults );
	            _mobileDefaultsViewModel = new ThemeDeviceProfileViewModel(_mobileDefaults, defaults);

	            _slateDefaults = themeData.SlateDefaults ?? ThemeDeviceProfileViewModel.GetDefaultThemeDeviceProfile( defaults );
	            _slateDefaultsViewModel = new ThemeDeviceProfileViewModel(_slateDefaults, defaults);

	            // Each view model is registered under its device name through a
	            // ReflectionContextProvider. The completion handler is attached before the
	            // provider is published as DevicesEditorContext.
	            var devicesContextProvider = new CompositeContextProvider();
	            devicesContextProvider.AddProvider( "Desktop", new ReflectionContextProvider( _desktopDefaultsViewModel ));
	            devicesContextProvider.AddProvider( "Mobile", new ReflectionContextProvider( _mobileDefaultsViewModel));
	            devicesContextProvider.AddProvider( "Slate", new ReflectionContextProvider( _slateDefaultsViewModel));
	            _themeDeviceEditorContextCompleteHandler = devicesContextProvider_AfterEditComplete;
	            devicesContextProvider.AfterEditComplete += _themeDeviceEditorContextCompleteHandler;
	            
	            DevicesEditorContext = devicesContextProvider;
			}
		}

        /// <summary>
        /// Reads each view model's current profile back into the fields returned by the ThemeData
        /// getter and the three *Defaults properties.
        /// </summary>
        private void devicesContextProvider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            _desktopDefaults = _desktopDefaultsViewModel.GetThemeDeviceProfile();
            _mobileDefaults = _mobileDefaultsViewModel.GetThemeDeviceProfile();
            _slateDefaults = _slateDefaultsViewModel.GetThemeDeviceProfile();
			// The handler detaches itself only from a sender that is no longer the current
			// DevicesEditorContext, so every completed edit copies the three profiles back from their view models.
			if(_themeDeviceEditorContextCompleteHandler != null && sender != DevicesEditorContext) sender.AfterEditComplete -= _themeDeviceEditorContextCompleteHandler;
        }

        public bool IsReadOnly { get; private set; }

		/// <summary>
		/// Example: "{StaticResource C-001}" loses both braces to give "StaticResource C-001", then
		/// loses "StaticResource" to give " C-001", and Trim yields "C-001". A plain "C-001" passes
		/// through unchanged, and a null argument throws.
		/// </summary>
		public static string GetKey ( string referenceString )
		{
			return referenceString.Replace( "{", String.Empty ).Replace( "}", String.Empty ).Replace( "StaticResource", String.Empty ).Trim();
		}

		/// <summary>
		/// Each read builds a new ThemeData whose arrays follow the current collection order, so
		/// added, removed or reordered items show up. The brushes, colors and gradients collections
		/// must exist, which needs non-null theme data at construction.
		/// </summary>
		public ThemeData ThemeData
		{
			get
			{
				ThemeData themeData = new ThemeData
				{
					Brushes = brushes.Select( stb => stb.ThemeBrush ).ToArray(),
					Colors = colors.Select( stc => stc.ThemeColor ).ToArray(),
					Gradients = gradients.Select( stg => stg.ThemeGradient ).ToArray(),
					Fonts = this.themeData.Fonts,
					Images = images.ToArray(),
					Defaults = defaults.ToArray(),
					DesktopDefaults = _desktopDefaults,
					MobileDefaults = _mobileDefaults,
					SlateDefaults = _slateDefaults
				};

				return themeData;
			}
		}

		#region Themabe

		public ObservableCollection<SilverThemeBrush> Brushes
		{
			get
			{
				return brushes;
			}
			set
			{
				brushes = value;
			}
		}

		/// <summary>
		/// Finds the existing brush with the same category, control and property and calls Update
		/// on it. A brush with no match is ignored, not added.
		/// </summary>
		public void UpdateThemeBrush ( SilverThemeBrush themeBrush )
		{
			SilverThemeBrush original = Brushes.FirstOrDefault( tb => AreSame( tb, themeBrush ) );

			if ( original != null )
			{
				original.Update( themeBrush );
			}
		}

		/// <summary>
		/// The name is compared with the composed "Category.Control.Property" string. For example,
		/// a brush with Category "Theme", Control "Button" and Property "Background" matches
		/// "Theme.Button.Background". The first match wins.
		/// </summary>
		public SilverThemeBrush GetThemeBrush ( string name )
		{
			if ( string.IsNullOrWhiteSpace( name ) )
				return null;
			return Brushes.Where( tb => $"{tb.Category}.{tb.Control}.{tb.Property}" == name ).FirstOrDefault();
		}

		/// <summary>
		/// The query runs lazily, so it sees the collection as it is when enumerated. The
		/// comparison is exact and case-sensitive.
		/// </summary>
		public IEnumerable<SilverThemeBrush> GetThemeBrushes ( string category, string control )
		{
            return Brushes.Where( tb => tb.Category == category && tb.Control == control );
		}

		/// <summary>
		/// Identity is the category/control/property triple, not the reference. A null on either
		/// side, including both, gives false.
		/// </summary>
		public static bool AreSame ( SilverThemeBrush a, SilverThemeBrush b )
		{
            if ( a == null || b == null ) return false;
			return a.Category == b.Category && a.Control == b.Control && a.Property == b.Property;
		}

		/// <summary>
		/// Called after a gradient's value changes, so that every brush naming it redraws. Matching
		/// is by name only.
		/// </summary>
		internal void RefreshReferencedGradient(SilverThemeGradient themeGradient)
		{
			foreach (SilverThemeBrush brush in Brushes)
				if (brush.Gradient == themeGradient.Name)
					brush.Refresh();
		}

		/// <summary>
		/// The color counterpart of RefreshReferencedGradient, used by UpdateThemeColor.
		/// </summary>
		internal void RefreshReferencedColor ( SilverThemeColor themeColor )
		{
			foreach ( SilverThemeBrush brush in Brushes )
                if ( brush.Color == themeColor.Name )
					brush.Refresh();
		}
		#endregion

		#region Colors

		public ObservableCollection<SilverThemeColor> Colors
		{
			get
			{
				return colors;
			}
			set
			{
				colors = value;
			}
		}

		/// <summary>
		/// A blank name gives null; otherwise the first color with an exactly equal name is
		/// returned. Most color operations here locate their item through this method.
		/// </summary>
		public SilverThemeColor GetThemeColor ( string name )
		{
			if ( string.IsNullOrWhiteSpace( name ) )
				return null;
			return Colors.Where( tc => tc.Name == name ).FirstOrDefault();
		}

		/// <summary>
		/// The converted color's name is replaced by the next generated name, and the new item is
		/// appended at the end rather than inserted in sorted order.
		/// </summary>
		public void AddThemeColor ( DesignerColor designerColor )
		{
			ThemeColor themeColor = designerColor.ConvertToThemeColor();

			themeColor.Name = GenerateThemeColorName();

			colors.Add( new SilverThemeColor( this, themeColor ) );
		}

		/// <summary>
		/// Setting DesignerColor on the wrapper changes the color, and the refresh then updates the
		/// dependent brushes. An unknown name does nothing.
		/// </summary>
		public void UpdateThemeColor ( string name, DesignerColor designerColor )
		{
			SilverThemeColor themeColor = GetThemeColor( name );
			if ( themeColor != null )
			{
                themeColor.DesignerColor = designerColor;

				RefreshReferencedColor( themeColor );
			}
		}

		public int IndexOfThemeColor(ThemeColor themeColor)
		{
			return IndexOfThemeColor(themeColor.Name);
		}

		/// <summary>
		/// Returns the position in the Colors collection, or -1 when the name is blank or unknown.
		/// </summary>
		public int IndexOfThemeColor ( string name )
		{
			int result = -1;

            SilverThemeColor themeColor = GetThemeColor( name );
			if ( themeColor != null )
			{
				result = colors.IndexOf( themeColor );
			}

			return result;
		}

		/// <summary>
		/// A color counts as used in three ways: as a brush's Color name, as a gradient's Color
		/// name, or inside a gradient break written as a resource reference. For example, "C-003"
		/// is in use if any break's Color is exactly "{StaticResource C-003}".
		/// </summary>
		public bool CanRemoveColor ( string name )
		{
			foreach ( SilverThemeBrush themeBrush in Brushes )
			{
                if ( themeBrush.Color == name ) return false;
			}

			foreach ( ThemeGradient themeGradient in Gradients )
			{
				if ( themeGradient.Color == name ) return false;

				foreach ( ThemeGradientBreak themeGradientBreak in themeGradient.Gradients )
				{
					if ( themeGradientBreak.Color == "{StaticResource " + name + "}" ) return false;
				}
			}

			return true;
		}

		/// <summary>
		/// No reference check is done here; CanRemoveColor is the separate test for that.
		/// </summary>
		public void RemoveThemeColor ( string name )
		{
			SilverThemeColor themeColor = GetThemeColor( name );
			if ( themeColor != null )
			{
				colors.Remove( themeColor );
			}
		}

		#endregion

		#region Gradients

		public ObservableCollection<SilverThemeGradient> Gradients
		{
			get
			{
				return gradients;
			}
			set
			{
				gradients = value;
			}
		}

		/// <summary>
		/// Same lookup rules as GetThemeColor: blank gives null, otherwise the first exact name
		/// match.
		/// </summary>
		public SilverThemeGradient GetThemeGradient(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				return null;
			return Gradients.Where(tg => tg.Name == name).FirstOrDefault();
		}

		/// <summary>
		/// Returns a copy whose break colors are resolved through ResolveThemeGradient, or null
		/// when the name is not found.
		/// </summary>
		public ThemeGradient GetResolvedThemeGradient ( string name )
		{
			ThemeGradient themeGradient = GetThemeGradient( name );
			if ( themeGradient != null )
			{
				return ResolveThemeGradient( themeGradient );
			}

			return null;
		}

		/// <summary>
		/// Follows the same pattern as AddThemeColor, using the G- name series and appending at the
		/// end.
		/// </summary>
		public void AddThemeGradient ( DesignerColor designerColor )
		{
			ThemeGradient themeGradient = designerColor.ConvertToThemeGradient();

			themeGradient.Name = GenerateThemeGradientName();

			gradients.Add(new SilverThemeGradient(this, themeGradient));
		}

		public void UpdateThemeGradient ( string name, DesignerColor designerColor )
		{
			SilverThemeGradient themeGradient = GetThemeGradient( name );
			if ( themeGradient != null )
			{
				// The index points at the same item GetThemeGradient found, so the write and the
				// refresh both act on that item.
				int index = gradients.IndexOf( themeGradient );
				gradients[ index ].DesignerColor = designerColor;

				RefreshReferencedGradient( gradients[ index ] );
			}
		}

		public int IndexOfThemeGradient(ThemeGradient themeGradient)
		{
			return IndexOfThemeGradient(themeGradient.Name);
		}

		public int IndexOfThemeGradient ( string name )
		{
			int result = -1;

            SilverThemeGradient themeGradient = GetThemeGradient( name );
			if ( themeGradient != null )
			{
				result = gradients.IndexOf( themeGradient );
			}

			return result;
		}

		/// <summary>
		/// Only brushes are checked, because nothing else here refers to gradients by name.
		/// </summary>
		public bool CanRemoveGradient ( string name )
		{
			foreach ( SilverThemeBrush themeBrush in Brushes )
			{
				if ( themeBrush.Gradient == name ) return false;
			}
			return true;
		}

		public void RemoveThemeGradient( string name )
		{
			SilverThemeGradient themeGradient = GetThemeGradient( name );
			if ( themeGradient != null )
			{
				gradients.Remove( themeGradient );
			}
		}
		#endregion

		#region Fonts

		/// <summary>
		/// Never returns null: a missing theme or missing fonts give an empty array.
		/// </summary>
		public ThemeFont[] ThemeFonts
		{
			get
			{
				if ( themeData == null || themeData.Fonts == null ) return new ThemeFont[ 0 ];

				return themeData.Fonts;
			}
		}

		public ThemeFont GetThemeFont ( string name )
		{
			if ( string.IsNullOrWhiteSpace( name ) )
				return null;
			return ThemeFonts.Where( tf => tf.Name == name ).FirstOrDefault();
		}
		#endregion

		#region Images

		/// <summary>
		/// Unlike the color and gradient lookups, there is no blank-name guard; a null name only
		/// matches an image whose Name is null.
		/// </summary>
		public ThemeImage GetThemeImage ( string name )
		{
			return images.Where( img => img.Name == name ).FirstOrDefault();
		}

		/// <summary>
		/// Updates a theme image resource, adds a new image if the resource does not exist.
		/// </summary>
		public void UpdateThemeImage ( string name, string id )
		{
			// An existing entry is changed in place, and it is the same ThemeImage object taken
			// from the source theme data, since images are stored unwrapped.
			ThemeImage themeImage = GetThemeImage( name );
			if ( themeImage != null )
			{
				themeImage.Id = id;
			}
			else
			{
				images.Add( new ThemeImage { Name = name, Id = id } );
			}
		}
		#endregion

		#region Device Sizes
        public ObservableCollection<ThemeDefault> Defaults
		{
			get
            {
                return defaults;
			}
			set
			{
                defaults = value;
			}
		}

        /// <summary>
        /// Returns null when no default has the exact name.
        /// </summary>
        public ThemeDefault GetThemeDefault( string name )
		{
            return defaults.Where( item => item.Name == name ).FirstOrDefault();
		}

        /// <summary>
        /// Sets the value when the name exists; otherwise it appends a new default, so the
        /// collection never gets two entries from this call for one name.
        /// </summary>
        public void UpdateThemeDefault( string name, double value )
		{
            ThemeDefault themeDefault = GetThemeDefault( name );
			if ( themeDefault != null )
			{
                themeDefault.Value = value;
			}
			else
			{
                defaults.Add( new ThemeDefault { Name = name, Value = value } );
			}
		}
#endregion

        #region Devices Sizes Editor

		/// <summary>
		/// Assigned in the constructor only when theme data was given; otherwise it stays null.
		/// </summary>
		public CompositeContextProvider DevicesEditorContext { get; set; }

		/// <summary>
		/// The setter replaces the data field but not the view model, so the next completed device
		/// edit overwrites the assigned value. The same holds for MobileDefaults and SlateDefaults.
		/// </summary>
		public ThemeDeviceProfile DesktopDefaults
		{
			get
			{
				return _desktopDefaults;
			}
			set
			{
                _desktopDefaults = value;
			}
		}

        public ThemeDeviceProfile MobileDefaults
		{
			get
			{
                return _mobileDefaults;
			}
			set
			{
                _mobileDefaults = value;
			}
		}

        public ThemeDeviceProfile SlateDefaults
		{
			get
			{
                return _slateDefaults;
			}
			set
			{
                _slateDefaults = value;
			}
		}
#endregion
        #region Brush/Color Methods
		/// <summary>
		/// The result copies type, opacity and direction; only the fields for the matching type are
		/// resolved. For Key, a found brush's own DesignerColor is returned as is, unresolved. A
		/// missing brush, or any other type, yields the result with only the copied fields.
		/// </summary>
		public DesignerColor ResolveColors(DesignerColor designerColor)
		{
			DesignerColor result = new DesignerColor
			{
				Type = designerColor.Type,
				Opacity = designerColor.Opacity,
				GradientDirection = designerColor.GradientDirection
			};

			if (designerColor.Type == ThemeGradientType.SolidColor)
			{
				result.ColorName = ResolveColor(designerColor.ColorName);
			}
			else if (designerColor.Type == ThemeGradientType.LinearGradient)
			{
				var gradients = new List<DesignerGradient>();
				foreach (var gradient in designerColor.GradientDefinition)
				{
					gradients.Add(new DesignerGradient { Offset = gradient.Offset, Color = ResolveColor(gradient.Color) });
				}
				result.GradientDefinition = gradients.ToArray();
			}
			else if (designerColor.Type == ThemeGradientType.Key)
			{
				SilverThemeBrush themeBrush = GetThemeBrush(designerColor.ThemeBrushKey);
				if (themeBrush != null)
					return themeBrush.DesignerColor;
			}

			return result;
		}

		/// <summary>
		/// Resolves resource string to actual value
		/// </summary>
		public string ResolveColor ( string color )
		{
            // Only strings beginning with "{StaticResource" are treated as references; any other
            // value is returned unchanged. For example, "{StaticResource C-002}" becomes key
            // "C-002" and then that color's Color string. A null argument throws.
            if ( color.StartsWith( "{StaticResource" ) )
			{
                string key = GetKey( color );
				color = GetColorByKey( key );
			}

			return color;
		}

		private string GetColorByKey ( string key )
		{
			// Lookup goes against the editable Colors collection, so a color added or changed in
			// the editor after construction is seen here. An unknown key resolves to an empty string.
			SilverThemeColor themeColor = GetThemeColor( key );
            if ( themeColor != null ) return themeColor.Color;
			return string.Empty;
		}

		/// <summary>
		/// Resolves theme color to a theme color that has no or resolved resources
		/// </summary>
		public ThemeColor ResolveThemeColor ( ThemeColor themeColor )
		{
			return new ThemeColor
			{
				Name = themeColor.Name,
				Color = ResolveColor( themeColor.Color )
			};
		}

		/// <summary>
		/// Resolves theme gradient to a theme gradient that has no or resolved resources
		/// </summary>
		public ThemeGradient ResolveThemeGradient ( ThemeGradient themeGradient )
		{
			// Builds a new gradient and new break objects, so the source gradient is left
			// unchanged. Points and type are copied as they are, and only break colors are
			// resolved.
			var result = new ThemeGradient ();
			result.Name = themeGradient.Name;

			result.StartPoint = themeGradient.StartPoint;
			result.EndPoint = themeGradient.EndPoint;
			result.GradientType = themeGradient.GradientType;

			var gradientBreaks = new List<ThemeGradientBreak>();
			foreach (ThemeGradientBreak gradientBreak in themeGradient.Gradients)
			{
				gradientBreaks.Add(new ThemeGradientBreak { Color = ResolveColor(gradientBreak.Color), Offset = gradientBreak.Offset });
			}
			result.Gradients = gradientBreaks.ToArray();

			return result;
		}

        /// <summary>
        /// Color takes precedence over Gradient when both are set. A brush with neither set yields
        /// null; otherwise the looked-up value passes through ResolveColors before GetBrush.
        /// </summary>
        public System.Windows.Media.Brush ResolveThemeBrush( ThemeBrush themeBrush )
        {
            DesignerColor designerColor = null;
            if ( themeBrush.Color != null )
            {
                designerColor = ( (ThemeColor)GetThemeColor( themeBrush.Color ) ).ToDesignerColor();
            }
            else if ( themeBrush.Gradient != null )
            {
                designerColor = ( (ThemeGradient)GetThemeGradient( themeBrush.Gradient ) ).ToDesignerColor();
            }

            if ( designerColor == null ) return null;

            return ResolveColors( designerColor ).GetBrush();
        }

        /// <summary>
        /// Gets the designer color by resource name: Decisions.Theme.Color.Background || Decisions.Theme.Color.GradientsFade
        /// </summary>
        public DesignerColor GetDesignerColorByResourceName( string resourceName )
        {
			// The key is searched first among colors, then gradients, then brushes by their
			// composed "Category.Control.Property" name. The result is null when none match.
			if (string.IsNullOrWhiteSpace(resourceName)) return null;
            var resourceKey = GetKey( resourceName );

            ThemeColor value = Colors.Where( item => item.Name == resourceKey ).FirstOrDefault();
            if ( value != null )
            {
                return value.ToDesignerColor();
            }

            SilverThemeGradient gradient = Gradients.Where( item => item.Name == resourceKey ).FirstOrDefault();
            if ( gradient != null )
            {
                return gradient.DesignerColor;
            }

            var brush = GetThemeBrush( resourceKey );
            if ( brush != null )
            {
                return DesignerColorUtilities.ConvertToDesignerColor( resourceKey );
            }

            return null;
        }
#endregion
#region Methods
        /// <summary>
        /// Example: if the highest-sorting name is "C-009", the text after the last hyphen is
        /// "009", which parses to 9 and becomes 10, giving "C-010". An empty collection starts from
        /// "C-000", so the first name is "C-001". A name with no hyphen, or a non-numeric suffix,
        /// throws.
        /// </summary>
        private string GenerateThemeColorName ()
		{
			string lastColorName = "C-000";
			if ( colors.Count > 0 )
			{
				lastColorName = colors.OrderBy( tc => tc.Name ).Last().Name;
			}

			string lastColorValue = lastColorName.Substring( lastColorName.LastIndexOf( "-" ) ).Replace( "-", string.Empty );
			int currentColor = Convert.ToInt32( lastColorValue ) + 1;
			string newColorName = string.Format( "C-{0}", currentColor.ToString( "000" ) );

			return newColorName;
		}

		/// <summary>
		/// The gradient counterpart of GenerateThemeColorName: "G-004" leads to "G-005", and an
		/// empty collection gives "G-001".
		/// </summary>
		private string GenerateThemeGradientName ()
		{
			string lastGradientName = "G-000";
			if ( gradients.Count > 0 )
			{
				lastGradientName = gradients.OrderBy( tg => tg.Name ).Last().Name;
			}

			string lastGradientValue = lastGradientName.Substring( lastGradientName.LastIndexOf( "-" ) ).Replace( "-", string.Empty );
			int currentGradient = Convert.ToInt32( lastGradientValue ) + 1;
			string newGradientName = string.Format( "G-{0}", currentGradient.ToString( "000" ) );

			return newGradientName;
		}
		#endregion
	}
}
