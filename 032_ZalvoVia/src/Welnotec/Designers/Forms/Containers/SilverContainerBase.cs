/*
 * Holds the shared state of designer containers (background, border, corner and CSS settings) and
 * serializes their child components. Save writes a children_count, then for each child an
 * assembly-qualified type name, the body, and whatever SaveChildInfo adds under a child_N prefix.
 * Read walks the same keys, resolves each type and hands every restored child to ReadChildInfo,
 * which derived classes use to rebuild their own child lists. After reading, ReadComplete points
 * each child's Container back at this container when it is an IFormContainer. Setters report
 * changes through ChangeProperty or OnPropertyChanged.
 */
using System;
using System.Drawing;
using System.Windows;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using Welnotec.Components;
using System.Linq;

namespace Welnotec.Designers.Forms.Containers
{
	public class SilverContainerBase : SilverFormComponentBase, IClientContainer, IReadComplete
	{
		private static Log log = new Log(typeof(SilverContainerBase));

		#region Hacks

		/// <summary>
		/// Chains with a null component name and the default 200 by 200 requested size.
		/// </summary>
		public SilverContainerBase()
			: this(null)
		{
		}
		#endregion

		private DesignerColor backgroundDesignerColor;
		private DesignerColor borderDesignerColor;
		private CornerRadius cornerRadius;
		private double borderWidth;
		private ImageInfo backgroundImage = null;
		private SilverContainerBackgroundType backgroundType = SilverContainerBackgroundType.Transparent;
		private SilverContainerBackgroundAlignmentX backgroundAlignmentX = SilverContainerBackgroundAlignmentX.Center;
		private SilverContainerBackgroundAlignmentY backgroundAlignmentY = SilverContainerBackgroundAlignmentY.Center;
		private bool backgroundStretch = false;
		private string cssClass;

		public SilverContainerBase(string componentName, double requestedWidth = 200, double requestedHeight = 200)
			: base(requestedWidth, requestedHeight)
		{
			ComponentName = componentName;
		}

		#region Children

		/// <summary>
		/// Read by Save and ClientChildrenInfo; SilverCanvas keeps its children in its own list and
		/// overrides ClientChildrenInfo.
		/// </summary>
		[PropertyHidden]
		protected SilverContainerChildInfo[] ChildrenInfo { get; set; }

		[ClientOption]
		public virtual SilverContainerChildInfo[] ClientChildrenInfo
		{
			// Yields null when ChildrenInfo is null; each entry is a client copy without the child
			// object.
			get { return ChildrenInfo?.Select(c => c.ToClientData()).ToArray(); }
		}

		#endregion

		#region Serialization

		public override void Save(WriteStream stream)
		{
			base.Save(stream);

			// A null array counts as empty, and null entries are dropped before numbering, so [a,
			// null, b] is written as children_count 2 with b under child_1. Read relies on indexes
			// running from 0 to count minus 1.
			var children = (ChildrenInfo ?? new SilverContainerChildInfo[0]).Where(c => c != null).ToArray();

			stream.Add("children_count", children.Length);
			for (int i = 0; i < children.Length; i++)
			{
				// The type name is written before the body because Read needs the type to
				// deserialize the body.
				var prefix = string.Format("child_{0}", i);
				var child = children[i];

				// type
				stream.Add(string.Format("{0}__type", prefix), child.ChildType.AssemblyQualifiedName);
				// control
				stream.Add(string.Format("{0}__body", prefix), child.Child);

				// any other
				SaveChildInfo(stream, child, prefix);
			}
		}
		/// <summary>
		/// Runs after the type and body are written; overrides add extra keys under the given
		/// prefix.
		/// </summary>
		protected virtual void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
		{
		}

		public override void Read(ReadStream stream)
		{
			base.Read(stream);

			// Read only when the key is present; otherwise the current background type stays.
			if (stream.ContainsValue(nameof(TransparentBackground)))
				TransparentBackground = stream.GetValue<bool>(nameof(TransparentBackground));

			var count = stream.GetValue<int>("children_count");
			for (int i = 0; i < count; ++i)
			{
				var prefix = string.Format("child_{0}", i);
				var typename = stream.GetValue<string>(string.Format("{0}__type", prefix));
				object child = null;
				// An unresolved type is logged and its child skipped. A null body is skipped too,
				// so ReadChildInfo only ever sees non-null children.
				var type = TypeUtilities.FindTypeByFullName(typename, true);
				if (type != null)
					child = stream.GetValue(string.Format("{0}__body", prefix), type);
				else
					log.Warn("Cannot find type '{0}'", typename);

				if (child == null)
					continue;
				ReadChildInfo(stream, child, prefix);
			}
		}
		/// <summary>
		/// Called once per restored child with the same child_N prefix Save used; the base does
		/// nothing.
		/// </summary>
		protected virtual void ReadChildInfo(ReadStream stream, object child, string prefix)
		{
		}
		#endregion

		#region Properties

		[ClientOption]
		[PropertyClassification(202, "Background type", "View")]
		[WritableValue]
		public SilverContainerBackgroundType BackgroundType
		{
			get
			{
				return backgroundType;
			}
			set
			{
				ChangeProperty(ref backgroundType, value, nameof(BackgroundType));
			}
		}
		[ClientOption]
		[PropertyHidden]
		public bool TransparentBackground
		{
			get { return backgroundType == SilverContainerBackgroundType.Transparent; }
			set
			{
				// True always selects Transparent; false only moves Transparent to Color, so an
				// Image background is left as is.
				if (value)
					BackgroundType = SilverContainerBackgroundType.Transparent;
				else if (BackgroundType == SilverContainerBackgroundType.Transparent)
					BackgroundType = SilverContainerBackgroundType.Color;
			}
		}

		[PropertyClassification(203, "Background Image", "View")]
		[PropertyHiddenByValue(nameof(BackgroundType), SilverContainerBackgroundType.Image, false)]
		[WritableValue]
		public ImageInfo BackgroundImage
		{
			get
			{
				return backgroundImage;
			}
			set
			{
				ChangeProperty(ref backgroundImage, value, nameof(BackgroundImage));
			}
		}

		[ClientOption]
		[PropertyClassification(205, "Background Horizontal Alignment", "View")]
		[PropertyHiddenByValue(nameof(BackgroundType), SilverContainerBackgroundType.Image, false)]
		[PropertyHiddenByValue(nameof(BackgroundStretch), true, true)]
		[WritableValue]
		public SilverContainerBackgroundAlignmentX BackgroundAlignmentX
		{
			get
			{
				return backgroundAlignmentX;
			}
			set
			{
				ChangeProperty(ref backgroundAlignmentX, value, nameof(BackgroundAlignmentX));
			}
		}

		[ClientOption]
		[PropertyClassification(206, "Background Vertical Alignment", "View")]
		[PropertyHiddenByValue(nameof(BackgroundType), SilverContainerBackgroundType.Image, false)]
		[PropertyHiddenByValue(nameof(BackgroundStretch), true, true)]
		[WritableValue]
		public SilverContainerBackgroundAlignmentY BackgroundAlignmentY
		{
			get
			{
				return backgroundAlignmentY;
			}
			set
			{
				ChangeProperty(ref backgroundAlignmentY, value, nameof(BackgroundAlignmentY));
			}
		}

		[ClientOption]
		[PropertyClassification(204, "Background Image Stretch", "View")]
		[PropertyHiddenByValue(nameof(BackgroundType), SilverContainerBackgroundType.Image, false)]
		[WritableValue]
		public bool BackgroundStretch
		{
			get
			{
				return backgroundStretch;
			}
			set
			{
				ChangeProperty(ref backgroundStretch, value, nameof(BackgroundStretch));
			}
		}

		[ClientOption]
		[PropertyClassification(203, "Background color", "View")]
		[PropertyHiddenByValue(nameof(BackgroundType), SilverContainerBackgroundType.Color, false)]
		[PropertyEditor("Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[WritableValue]
		public DesignerColor BackgroundDesignerColor
		{
			get { return backgroundDesignerColor; }
			set
			{
				backgroundDesignerColor = value;
				OnPropertyChanged("BackgroundDesignerColor");
			}
		}

		[ClientOption]
		[PropertyClassification(201, "Border color", "View")]
		[PropertyHiddenByValue(nameof(BorderWidth), 0.0, true)]
		[PropertyEditor("Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[WritableValue]
		public virtual DesignerColor BorderDesignerColor
		{
			get { return borderDesignerColor; }
			set
			{
				borderDesignerColor = value;
				OnPropertyChanged("BorderDesignerColor");
			}
		}
		[ClientOption]
		[PropertyClassification(200, "Corner radius", "View")]
		public virtual double DesignerCornerRadius
		{
			get
			{
				var cr = CornerRadius;
				// Averages the four corners, e.g. 4, 4, 0 and 0 give 2.
				return (cr.TopLeft + cr.TopRight + cr.BottomLeft + cr.BottomRight) / 4;
			}
			set
			{
				// NaN, infinity and negatives become 0, and the single value is applied to all
				// four corners.
				CornerRadius = new CornerRadius(double.IsNaN(value) || double.IsInfinity(value) || value < 0.0 ? 0.0 : value);
				OnPropertyChanged("CornerRadius");
			}
		}
		[WritableValue]
		[PropertyHidden]
		public virtual CornerRadius CornerRadius
		{
			get { return cornerRadius; }
			set
			{
				cornerRadius = value;
				// Both names are raised because DesignerCornerRadius is derived from this value.
				OnPropertyChanged("CornerRadius");
				OnPropertyChanged("DesignerCornerRadius");
			}
		}

		[ClientOption]
		[PropertyClassification(200, "Border width", "View")]
		[WritableValue]
		public virtual double BorderWidth
		{
			get { return borderWidth; }
			set
			{
				if (borderWidth == value)
					return;
				// Same clamping as DesignerCornerRadius: NaN, infinity and negative widths are
				// stored as 0.
				borderWidth = double.IsNaN(value) || double.IsInfinity(value) || value < 0.0 ? 0.0 : value;
				OnPropertyChanged("BorderWidth");
			}
		}
		
		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Css Class", "View")]
		[SelectStringEditor(nameof(CssClassList))]
		public string CssClass
		{
			get
			{
				return cssClass;
			}
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		/// <summary>
		/// Both overrides are fixed at false for containers and have no setter.
		/// </summary>
		[PropertyHidden]
		public override bool RespectTabbing
		{
			get { return false; }
		}

		[PropertyHidden]
		public override bool ShowKeyTriggers
		{
			get { return false; }
		}
		#endregion

		#region Interface

		public override void ReadComplete()
		{
			base.ReadComplete();
			// Only containers that implement IFormContainer have their children linked; a null
			// Children array is skipped.
			if (this is IFormContainer)
			{
				var fce = this as IFormContainer;
				if (fce.Children != null)
					Array.ForEach(fce.Children, c => c.Container = fce);
			}
		}

		#endregion
	}
}
