/*
 * Turns a named theme's XAML-style definition into a ThemeData object. The public entry point gets
 * the definition element from ThemeDefinition and hands it to a private overload. That overload
 * gathers the children of each section type (colors, gradients, brushes, fonts, images, defaults)
 * through one converter per type, and builds three device profiles by reflection. Nothing is
 * cached, so each call parses the definition again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using System.ComponentModel;
using System.Threading;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
	public static class ThemeUtils
	{
		/// <summary>
		/// The WPF presentation namespace; section elements such as Colors or Brushes are looked up
		/// in it.
		/// </summary>
		static XNamespace RootNamespace = (XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		/// <summary>
		/// The XAML language namespace, which holds the x:Key attribute that most resources use as
		/// their name.
		/// </summary>
		static XNamespace KeyNamespace = (XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml";

		public static ThemeData CreateThemeDataFromDefinition(string themeName)
		{
			XElement themeDefinition = ThemeDefinition.GetThemeDefinition(themeName);
			return ThemeUtils.CreateThemeDataFromDefinition(themeName, themeDefinition);
		}

		/// <summary>
		/// Each section is searched with Descendants, so every matching element at any depth
		/// counts. If a section name appears more than once, the children are joined in document
		/// order. A missing section gives an empty array, not null.
		/// </summary>
		static ThemeData CreateThemeDataFromDefinition(string themeName, XElement themeDefinition)
		{
			ThemeData theme = new ThemeData();

			List<ThemeColor> colors = new List<ThemeColor>();
			foreach (XElement colorsCollection in themeDefinition.Descendants(RootNamespace + "Colors"))
			{
				foreach (XElement colorResource in colorsCollection.Elements())
				{
					colors.Add(ThemeColorFromXElement(colorResource));
				}
			}

			List<ThemeGradient> gradients = new List<ThemeGradient>();
			foreach (XElement gradientsCollection in themeDefinition.Descendants(RootNamespace + "Gradients"))
			{
				foreach (XElement gradientResource in gradientsCollection.Elements())
				{
					gradients.Add(ThemeGradientFromXElement(gradientResource));
				}
			}

			List<ThemeBrush> brushes = new List<ThemeBrush>();
			foreach (XElement brushesCollection in themeDefinition.Descendants(RootNamespace + "Brushes"))
			{
				foreach (XElement brushResource in brushesCollection.Elements())
				{
					brushes.Add(ThemeBrushFromXElement(brushResource));
				}
			}

			List<ThemeFont> fonts = new List<ThemeFont>();
			foreach (XElement fontsCollection in themeDefinition.Descendants(RootNamespace + "Fonts"))
			{
				foreach (XElement fontResource in fontsCollection.Elements())
				{
					fonts.Add(ThemeFontFromXElement(fontResource));
				}
			}

			List<ThemeImage> images = new List<ThemeImage>();
			foreach (XElement imagesCollection in themeDefinition.Descendants(RootNamespace + "Images"))
			{
				foreach (XElement imageResource in imagesCollection.Elements())
				{
					images.Add(ThemeImageFromXElement(imageResource));
				}
			}

			List<ThemeDefault> defaults = new List<ThemeDefault>();
			foreach (XElement defaultsCollection in themeDefinition.Descendants(RootNamespace + "Defaults"))
			{
				foreach (XElement defaultResource in defaultsCollection.Elements())
				{
					defaults.Add(ThemeDefaultFromXElement(defaultResource));
				}
			}

			// Each profile is null unless its section has at least one child whose key matches a
			// ThemeDeviceProfile property.
			ThemeDeviceProfile desktopProfile = BuildThemeProfile(themeDefinition, RootNamespace + "DesktopDefaults");

			ThemeDeviceProfile mobileProfile = BuildThemeProfile(themeDefinition, RootNamespace + "MobileDefaults");

			ThemeDeviceProfile slateProfile = BuildThemeProfile(themeDefinition, RootNamespace + "SlateDefaults");

			theme.Colors = colors.ToArray();
			theme.Gradients = gradients.ToArray();
			theme.Brushes = brushes.ToArray();
			theme.Fonts = fonts.ToArray();
			theme.Images = images.ToArray();
			theme.Defaults = defaults.ToArray();

			theme.DesktopDefaults = desktopProfile;
			theme.MobileDefaults = mobileProfile;
			theme.SlateDefaults = slateProfile;

			return theme;
		}

		/// <summary>
		/// Maps each child's x:Key to a ThemeDeviceProfile property of the same name. If no
		/// property matches, the dots are removed and the name is tried again, so "Button.Height"
		/// can match ButtonHeight. Children with no matching property are ignored. If a key appears
		/// twice, the later value wins. The profile object is created only when the first match is
		/// found.
		/// </summary>
		static ThemeDeviceProfile BuildThemeProfile(XElement definition, XName profileName)
		{
			ThemeDeviceProfile returnValue = null;
			foreach (XElement layout in definition.Descendants(profileName))
			{
				foreach (XElement e in layout.Elements())
				{
					// Every child of a profile section needs an x:Key attribute; without one,
					// Attribute returns null and this line throws.
					string key = e.Attribute(KeyNamespace + "Key").Value;

					System.Reflection.PropertyInfo prop = typeof(ThemeDeviceProfile).GetProperty(key);
					if (prop == null)
					{
						key = key.Replace(".", String.Empty);
						prop = typeof(ThemeDeviceProfile).GetProperty(key);
					}

					if (prop != null)
					{
						if (returnValue == null)
							returnValue = new ThemeDeviceProfile();

						// e.Value is always a string, so this takes the plain assignment path only
						// for string properties.
						if ((e.Value).GetType() != prop.PropertyType)
						{
							try
							{
								// ChangeType is given a null format provider, so numbers are
								// parsed with the current culture.
								prop.SetValue(returnValue, System.Convert.ChangeType(e.Value, prop.PropertyType, null), null);
							}
							catch (System.InvalidCastException)
							{
								// Values that cannot be converted, such as brushes, are parsed as
								// XAML from the element's full markup. The parsing runs through
								// SilverDispatcher, and this thread blocks on the event until the
								// callback signals. If parsing fails, val stays null and the
								// property is set to null.
								object val = null;

								using (ManualResetEvent mre = new ManualResetEvent(false))
								{
									TorveNor.SL.SilverDispatcher.Send((s) =>
									{
										try
										{
											// ".Net" in the markup text is rewritten to ".SL"
											// before the markup is parsed.
											val = System.Windows.Markup.XamlReader.Parse(s.Replace(".Net", ".SL"));
										}
										catch { }
										finally
										{
											mre.Set();
										}
									}, e.ToString());
									mre.WaitOne();
								}

								prop.SetValue(returnValue, val, null);
							}
						}
						else
						{
							prop.SetValue(returnValue, e.Value, null);
						}
					}
				}
			}

			return returnValue;
		}

		static ThemeColor ThemeColorFromXElement(XElement element)
		{
			return new ThemeColor()
			{
				Name = element.Attribute(KeyNamespace + "Key").Value,
				Color = element.Value
			};
		}

		/// <summary>
		/// Only element names starting with "Solid" or "Linear" are handled. Any other name returns
		/// null, and the caller still adds that null to the gradient list.
		/// </summary>
		static ThemeGradient ThemeGradientFromXElement(XElement element)
		{
			ThemeGradient returnValue = null;
			if (element.Name.LocalName.StartsWith("Solid"))
			{
				returnValue = new ThemeGradient()
				{
					Name = element.Attribute(KeyNamespace + "Key").Value,
					GradientType = ThemeGradientType.SolidColor,
					Color = element.Attribute((XName)"Color").Value
				};
			}
			else if (element.Name.LocalName.StartsWith("Linear"))
			{
				returnValue = new ThemeGradient()
				{
					Name = element.Attribute(KeyNamespace + "Key").Value,
					GradientType = ThemeGradientType.LinearGradient,
					StartPoint = element.Attribute((XName)"StartPoint").Value,
					EndPoint = element.Attribute((XName)"EndPoint").Value
				};

				List<ThemeGradientBreak> gradients = new List<ThemeGradientBreak>();
				foreach (XElement gBreak in element.Elements())
				{
					gradients.Add(new ThemeGradientBreak()
					{
						Offset = gBreak.Attribute((XName)"Offset") == null ? 0.0 : double.Parse(gBreak.Attribute((XName)"Offset").Value, CultureInfo.InvariantCulture.NumberFormat),
						Color = gBreak.Attribute((XName)"Color").Value
					});
				}
				returnValue.Gradients = gradients.ToArray();
			}

			return returnValue;
		}

		/// <summary>
		/// Reads the plain Key attribute rather than x:Key. The key is split on dots: the last
		/// segment is the property, the one before it is the control, and the rest is the category.
		/// For example, "Main.Header.Button.Background" gives category "Main.Header", control
		/// "Button" and property "Background". A two-segment key gives an empty category. A key
		/// with no dot makes the index negative and throws.
		/// </summary>
		static ThemeBrush ThemeBrushFromXElement(XElement element)
		{
			string key = element.Attribute((XName)"Key").Value;
			string value = element.Attribute((XName)"Value").Value;

			ThemeBrush returnValue = new ThemeBrush();
			string[] tokens = key.Split('.');

			returnValue.Category = string.Join(".", tokens, 0, tokens.Length - 2);
			returnValue.Control = tokens[tokens.Length - 2];
			returnValue.Property = tokens[tokens.Length - 1];
			// A value is stored as a color reference if it starts with "C" and as a gradient
			// reference if it starts with "G". Any other value leaves both fields null.
			returnValue.Color = value.StartsWith("C") ? value : null;
			returnValue.Gradient = value.StartsWith("G") ? value : null;

			return returnValue;
		}

		static ThemeFont ThemeFontFromXElement(XElement element)
		{
			ThemeFont returnValue = new ThemeFont();
			string key = element.Attribute((XName)"Key").Value;

			// XmlConvert accepts "true" or "1" (and "false" or "0"). A missing attribute means a
			// plain ThemeFont is built.
			bool generateTextBlock = element.Attribute((XName)"GenerateTextBlock") != null ? XmlConvert.ToBoolean(element.Attribute((XName)"GenerateTextBlock").Value) : false;
			if (generateTextBlock)
			{
				// This replaces the plain ThemeFont with a ThemeLabel, which also carries
				// text-block layout settings. Each setting falls back to its default when its
				// attribute is missing. The font fields below are then set on whichever object was
				// built.
				returnValue = new ThemeLabel()
				{
					Width = element.Attribute((XName)"Width") != null ? XmlConvert.ToDouble(element.Attribute((XName)"Width").Value) : double.NaN,
					Height = element.Attribute((XName)"Height") != null ? XmlConvert.ToDouble(element.Attribute((XName)"Height").Value) : double.NaN,
					Visibility = element.Attribute((XName)"Visibility") != null ? (element.Attribute((XName)"Visibility").Value) : "Visible",
					Opacity = element.Attribute((XName)"Opacity") != null ? XmlConvert.ToDouble(element.Attribute((XName)"Opacity").Value) : 1.0,
					Cursor = element.Attribute((XName)"Cursor") != null ? (element.Attribute((XName)"Cursor").Value) : "Arrow",
					Foreground = element.Attribute((XName)"Foreground") != null ? (element.Attribute((XName)"Foreground").Value) : null,
					LineHeight = element.Attribute((XName)"LineHeight") != null ? XmlConvert.ToDouble(element.Attribute((XName)"LineHeight").Value) : double.NaN,
					Text = element.Attribute((XName)"Text") != null ? (element.Attribute((XName)"Text").Value) : null,
					Underlined = element.Attribute((XName)"Underlined") != null ? element.Attribute((XName)"Underlined").Value == "Underline" : false,
					TextWrapping = element.Attribute((XName)"TextWrapping") != null ? (element.Attribute((XName)"TextWrapping").Value) : "Wrap",
					TextAlignment = element.Attribute((XName)"TextAlignment") != null ? (element.Attribute((XName)"TextAlignment").Value) : "Left",
					TextTrimming = element.Attribute((XName)"TextTrimming") != null ? (element.Attribute((XName)"TextTrimming").Value) : "None",
					VerticalAlignment = element.Attribute((XName)"VerticalAlignment") != null ? (element.Attribute((XName)"VerticalAlignment").Value) : "Top",
					HorizontalAlignment = element.Attribute((XName)"HorizontalAlignment") != null ? (element.Attribute((XName)"HorizontalAlignment").Value) : "Left",
				};
			}

			returnValue.Name = key;
			// FontFamily is required; without it this line throws.
			returnValue.FontName = element.Attribute((XName)"FontFamily").Value;
			// The size is parsed as an integer, so a value like "11.5" throws. A missing size
			// defaults to 11.
			returnValue.Size = element.Attribute((XName)"FontSize") != null ? XmlConvert.ToInt32(element.Attribute((XName)"FontSize").Value) : 11;
			// Bold and Italic are set only when the value exactly matches "Bold" or "Italic".
			// Other weights, such as "SemiBold", count as not bold.
			returnValue.Bold = element.Attribute((XName)"FontWeight") != null ? element.Attribute((XName)"FontWeight").Value == "Bold" : false;
			returnValue.Italic = element.Attribute((XName)"FontStyle") != null ? element.Attribute((XName)"FontStyle").Value == "Italic" : false;
			returnValue.Stretch = element.Attribute((XName)"FontStretch") != null ? (element.Attribute((XName)"FontStretch").Value) : "Normal";

			return returnValue;
		}

		/// <summary>
		/// The element's text content is stored as the image Id.
		/// </summary>
		static ThemeImage ThemeImageFromXElement(XElement element)
		{
			return new ThemeImage()
			{
				Name = element.Attribute(KeyNamespace + "Key").Value,
				Id = element.Value
			};
		}

		static ThemeDefault ThemeDefaultFromXElement(XElement element)
		{
			return new ThemeDefault()
			{
				Name = element.Attribute(KeyNamespace + "Key").Value,
				Value = XmlConvert.ToDouble(element.Value)
			};
		}
	}
}
