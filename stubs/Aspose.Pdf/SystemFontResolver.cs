// Stand-in for Aspose.Pdf (not served): finds TrueType fonts in the system's font folders for PDFsharp;
// a family that is not installed is drawn in DejaVu Sans or Liberation Sans.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace Aspose.Pdf
{
	internal class SystemFontResolver : IFontResolver
	{
		private static readonly string[] folders =
		{
			"/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
			Environment.GetFolderPath(Environment.SpecialFolder.Fonts)
		};

		private readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal SystemFontResolver()
		{
			foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
			{
				foreach (string file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
					files[Path.GetFileNameWithoutExtension(file)] = file;
			}
		}

		internal static void Register()
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new SystemFontResolver();
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			string style = isBold && isItalic ? "BoldItalic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular";
			string family = (familyName ?? string.Empty).Replace(" ", string.Empty);
			foreach (string candidate in new[] { family, "DejaVuSans", "LiberationSans" })
			{
				string file = Find(candidate, style);
				if (file != null)
					return new FontResolverInfo(file);
			}
			string any = files.Values.FirstOrDefault();
			return any == null ? null : new FontResolverInfo(any, isBold, isItalic);
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes(faceName);
		}

		private string Find(string family, string style)
		{
			string[] names;
			switch (style)
			{
				case "BoldItalic":
					names = new[] { family + "-BoldItalic", family + "-BoldOblique", family + "bi", family + "z" };
					break;
				case "Bold":
					names = new[] { family + "-Bold", family + "bd", family + "b" };
					break;
				case "Italic":
					names = new[] { family + "-Italic", family + "-Oblique", family + "i" };
					break;
				default:
					names = new[] { family, family + "-Regular", family + "-Book" };
					break;
			}
			foreach (string name in names)
			{
				string file;
				if (files.TryGetValue(name, out file))
					return file;
			}
			return null;
		}
	}
}
