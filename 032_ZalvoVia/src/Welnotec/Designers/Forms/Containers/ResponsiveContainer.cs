/*
 * Container whose children each carry a minimum width, a height and a full-width flag. The
 * Children list is the single store: Sections and the client data are projections of it. Setting
 * Sections copies sizes back into existing entries by position. Loading needs the order
 * BeforeRead, then ReadChildInfo for each child, then ReadComplete. BeforeRead clears the list and
 * subscribes OnChildRead, each read child is wrapped and added, and ReadComplete unsubscribes.
 * Saving writes the same three values under keys built from the child prefix.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Welnotec.Designers.Forms.Containers
{
	[CategoryClassification(50, "Settings")]
    public class ResponsiveContainer : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainer
	{
        private double sectionsMargin = 0;

		public ResponsiveContainer()
		{
			this.Children = new List<ResponsiveContainerChildInfo>();
		}

#region IFormContainer Implementation
		/// <summary>
		/// Children whose wrapped object is not an IFormComponent are dropped by OfType.
		/// </summary>
		IFormComponent[] IFormContainer.Children => this.Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();
#endregion

        [ClientOption()]
        public override SilverContainerChildInfo[] ClientChildrenInfo
        {
			// ToClientData copies clear the Child reference and keep only the size values plus
			// whatever the base info holds.
			get => this.Children?.Select(c => c.ToClientData()).ToArray();
        }

        [WritableValue, PropertyClassification(20, "Margin", "Settings"), ClientOption]
        public double SectionsMargin
        {
            get { return this.sectionsMargin; }
            set
            {
                // Returning early on an equal value avoids raising a change when the margin is set
                // to its current value.
                if (this.sectionsMargin == value) return;
                this.sectionsMargin = value;
                this.OnPropertyChanged("SectionsMargin");
            }
        }

		[PropertyClassification(10, "Sections", "Settings"), LinkArrayEditor(true, true)]
		public ResponsiveSection[] Sections
		{
			get => this.Children?.Select(c => c.ToSection()).ToArray();
			set
			{
                if (value != null)
                {
                    // Entries are matched by index, so the array must be no longer than Children
                    // or indexing throws, and children past its end keep their sizes.
                    for (int i = 0; i < value.Length; i++)
                    {
                        this.Children[i].SetFromSection(value[i]);
                    }
                    this.OnPropertyChanged(nameof(this.Sections));
                }
			}
		}

		protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
		{
			base.SaveChildInfo(stream, child, prefix);
			if (child is ResponsiveContainerChildInfo rc)
			{
				// Keys are suffixes on the prefix: prefix c1 gives c1_width, c1_fullwidth and
				// c1_height, the same names ReadChildInfo reads.
				stream.Add($"{prefix}_width", rc.MinWidth);
				stream.Add($"{prefix}_fullwidth", rc.IsFullWidth);
                stream.Add($"{prefix}_height", rc.Height);
            }
		}

		protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
		{
			base.ReadChildInfo(stream, child, prefix);
			if (this.ChildRead != null)
			{
				var width = stream.GetValue<double>($"{prefix}_width");
				var height = stream.GetValue<double>($"{prefix}_height");
				var full = false;
				// The full-width key is checked first so that data lacking it loads as not full
				// width; width and height are read without that check.
				if (stream.ContainsValue($"{prefix}_fullwidth"))
					full = stream.GetValue<bool>($"{prefix}_fullwidth");
				this.ChildRead(new ResponsiveContainerChildInfo(child) { MinWidth = width, Height = height, IsFullWidth = full});
			}
		}

		private event Action<ResponsiveContainerChildInfo> ChildRead;

		public List<ResponsiveContainerChildInfo> Children
		{
			get;
			private set;
		}

		public void BeforeRead()
		{
			this.Children.Clear();
			this.ChildRead += this.OnChildRead;
		}

		private void OnChildRead(ResponsiveContainerChildInfo obj)
		{
			this.Children.Add(obj);
		}

		public override void ReadComplete()
		{
			base.ReadComplete();
			this.ChildRead -= this.OnChildRead;
		}
	}

	public sealed class ResponsiveContainerChildInfo : SilverContainerChildInfo
	{
		public ResponsiveContainerChildInfo(object child)
			: base(child)
		{
			// Form components start with their requested width and height, and other children
			// start at zero until set.
			if (child is NorbeTix.UI.Forms.SilverFormComponentBase base2)
			{
				this.MinWidth = base2.RequestedWidth;
				this.Height = base2.RequestedHeight;
			}
		}

		public double MinWidth { get; set; }
		public double Height { get; set; }
		public bool IsFullWidth { get; set; }

		public override SilverContainerChildInfo ToClientData()
		{
			return new ResponsiveContainerChildInfo(this.Child) { Child = null, MinWidth = this.MinWidth, Height = this.Height, IsFullWidth = this.IsFullWidth };
		}

		public ResponsiveSection ToSection()
		{
			// The cast throws InvalidCastException when the child is some other kind of object.
			return new ResponsiveSection((NorbeTix.UI.Forms.SilverFormComponentBase)this.Child) { MinWidth = this.MinWidth, Height = this.Height, IsFullWidth = this.IsFullWidth };
		}

		public void SetFromSection(ResponsiveSection section)
		{
			this.MinWidth = section.MinWidth;
			this.Height = section.Height;
			this.IsFullWidth = section.IsFullWidth;
		}
	}

	public class ResponsiveSection
	{
		public ResponsiveSection(NorbeTix.UI.Forms.SilverFormComponentBase component)
		{
			this.component = component;
		}

		[PropertyClassification(0, "Minimum Width", "Size")]
		public double MinWidth { get; set; }
		[PropertyClassification(1, "Take Full Width", "Size")]
		public bool IsFullWidth { get; set; }
		[PropertyClassification(2, "Height", "Size")]
		public double Height { get; set; }

		private NorbeTix.UI.Forms.SilverFormComponentBase component;
		public override string ToString()
		{
			// Labels the section with the component's name, or an empty string when that name is
			// null.
			return this.component.ComponentName ?? "";
		}
	}
}
