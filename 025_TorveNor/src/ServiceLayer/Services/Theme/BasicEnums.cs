namespace TorveNor.ServiceLayer.Services.Theme
{
	using System;

	/// <summary>
	/// Describes the type of gradient (Solid, Linear, Radial, or Key)
	/// </summary>
	public enum ThemeGradientType
	{
		/// <SUMMARY>
		/// Single Color
		/// </SUMMARY>
		SolidColor,
		/// <SUMMARY>
		/// Multiple Colors arranged in a linear direction
		/// </SUMMARY>
		LinearGradient,
		/// <SUMMARY>
		/// Multiple Colors arranged around a specified point
		/// </SUMMARY>
		RadialGradient,
		/// <summary>
		/// Key has no summary; it is the only member not described as a color arrangement.
		/// </summary>
		Key
	}

	/// <summary>
	/// Describes what sort of theme asset a fragment stores.
	/// </summary>
	public enum FragmentType
	{
		/// <SUMMARY>
		/// Describes a color asset type (SolidColor, LinearGradient,
		/// or RadialGradient)
		/// </SUMMARY>
		Colors,
		/// <SUMMARY>
		/// Describes an icon 
		/// </SUMMARY>
		Icons,
		/// <summary>
		/// Gradients sits between Icons and Fonts, so its implicit value is 2; inserting members
		/// earlier shifts every later value.
		/// </summary>
		Gradients,
		/// <SUMMARY>
		/// Describes Font settings
		/// </SUMMARY>
		Fonts,
		Shapes,
		Brushes,
		Images,
		Defaults,
		DesktopDefaults,
		MobileDefaults,
        SlateDefaults
	}
}
