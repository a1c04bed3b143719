/*
 * Lays child components out at absolute left/top offsets. Reading collects children through a
 * private event: BeforeRead clears the list and subscribes, each ReadChildInfo call made by the
 * base Read loop reads the offsets and raises the event, and ReadComplete unsubscribes. BeforeRead
 * must therefore run before Read for anything to be kept. Saving appends the offsets under the
 * same per-child prefix the base uses. Export turns each printable child into a positioned canvas
 * entry sized from that child's requested width and height.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TorveNor;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Rendering;
using NorbeTix.UI.Utilities;
using System;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
	/// <summary> Children layout container. </summary>
	public class SilverCanvas : SilverContainerBase,
		IBeforeRead, IReadComplete, IFormContainer, IPrintExport
	{
		#region Properties

		public List<SilverCanvasChildInfo> Children { get; private set; }

		[ClientOption]
		public override SilverContainerChildInfo[] ClientChildrenInfo
		{
			// Projects Children rather than the base ChildrenInfo; each entry keeps its offsets
			// but drops the child object.
			get { return Children?.Select(c => c.ToClientData()).ToArray(); }
		}
		#endregion

		public SilverCanvas()
		{
			Children = new List<SilverCanvasChildInfo>();
		}

		#region Serialization

		protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
		{
			base.SaveChildInfo(stream, child, prefix);

			var c = child as SilverCanvasChildInfo;
			if (c == null) return;

			// Keys extend the base prefix, e.g. child_2 gives child_2_left and child_2_top, which
			// is what ReadChildInfo looks up.
			stream.Add(string.Format("{0}_left", prefix), c.Left);
			stream.Add(string.Format("{0}_top", prefix), c.Top);
		}

		private event Action<SilverCanvasChildInfo> ChildRead;
		protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
		{
			base.ReadChildInfo(stream, child, prefix);

			var left = stream.GetValue<double>(string.Format("{0}_left", prefix));
			var top = stream.GetValue<double>(string.Format("{0}_top", prefix));

			var info = new SilverCanvasChildInfo(child, left, top);
			// Outside a BeforeRead/ReadComplete window no handler is attached, so the built info
			// is discarded.
			if (ChildRead != null)
				ChildRead(info);
		}

		public void BeforeRead()
		{
			Children.Clear();
			ChildRead += OnChildRead;
		}
		private void OnChildRead(SilverCanvasChildInfo obj)
		{
			Children.Add(obj);
		}
		public override void ReadComplete()
		{
			base.ReadComplete();
			// Runs after base.ReadComplete, which sets Container on every entry of Children that
			// is a form component.
			ChildRead -= OnChildRead;
		}

		#endregion

		#region Interface

		IFormComponent[] IFormContainer.Children
		{
			get
			{
				return Children
					.Select(x => x.Child)
					.OfType<IFormComponent>()
					.ToArray();
			}
		}
		#endregion

		public ExportElement Export(PrintExportContext context)
		{
			var children = new List<Tuple<IFormComponent, RectangleF>>();
			FillChildrenForExporting(children);

			var list = new List<ExportLayoutCanvasChild>();
			foreach (var c in children)
			{
				var child = c.Item1 as IPrintExport;
				var element = child?.Export(context);
				// Skips children that do not implement IPrintExport or that export nothing.
				if (element == null)
					continue;

				element.Width = new ExportDimension(ExportDimensionType.Static, c.Item2.Width);
				element.Height = new ExportDimension(ExportDimensionType.Static, c.Item2.Height);

				// Offsets are rounded to whole units, e.g. Left 10.6 becomes 11 and 10.4 becomes
				// 10.
				list.Add(new ExportLayoutCanvasChild
				{
					Content = element,
					Left = (int)System.Math.Round(c.Item2.Left),
					Top = (int)System.Math.Round(c.Item2.Top)
				});
			}
			var root = new ExportLayoutCanvas { Children = list.ToArray() };

			// The canvas size comes from its own requested size, not from the bounds of its
			// children.
			root.Width = new ExportDimension(ExportDimensionType.Static, this.RequestedWidth);
			root.Height = new ExportDimension(ExportDimensionType.Static, this.RequestedHeight);

			return root;
		}
		private void FillChildrenForExporting(List<Tuple<IFormComponent, RectangleF>> output)
		{
			foreach (var child in Children)
			{
				// Null entries and children that are not form components get no rectangle and so
				// are left out of the export.
				if (child == null ||
					child.Child == null ||
					!(child.Child is IFormComponent))
					continue;

				var comp = child.Child as IFormComponent;
				output.Add(new Tuple<IFormComponent, RectangleF>(
					comp,
					new RectangleF((float)child.Left, (float)child.Top, (float)comp.RequestedWidth, (float)comp.RequestedHeight)));
			}
		}
	}
	public sealed class SilverCanvasChildInfo : SilverContainerChildInfo
	{
		/// <summary> Child X ccordinate </summary>
		public double Left { get; set; }

		/// <summary> Child Y ccordinate </summary>
		public double Top { get; set; }

		public SilverCanvasChildInfo(object child, double left, double top)
			: base(child)
		{
			Left = left;
			Top = top;
		}

		public override SilverContainerChildInfo ToClientData()
		{
			// The base constructor copies ChildType and ComponentId from the child before Child is
			// cleared, so the client copy keeps those and the offsets.
			var c = new SilverCanvasChildInfo(Child, Left, Top) { Child = null };
			return c;
		}
	}
}
