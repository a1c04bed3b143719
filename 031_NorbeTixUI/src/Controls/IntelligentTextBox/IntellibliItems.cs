/*
 * A list box for the Intellibox menu that creates IntelliboxMenuItem containers and passes
 * keyboard and mouse-up input it did not handle to its owning IntelliboxContextMenu. Each
 * container is marked with IsLast once it first loads, so a style can treat the final row
 * differently.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using C1.Silverlight.RichTextBox.Documents;

namespace NorbeTix.UI.Controls.IntelligentTextBox
{
	public class IntelliboxMenuItems : ListBox
	{
		public IntelliboxContextMenu Owner { get; set; }
        /// <summary>
        /// Looks up the container for SelectedIndex. The result is null when no IntelliboxMenuItem
        /// container exists at that index.
        /// </summary>
        public IntelliboxMenuItem SelectedMenuItem
        {
            get
            {
                return base.ItemContainerGenerator.ContainerFromIndex(this.SelectedIndex) as IntelliboxMenuItem;
            }
        }

		protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Only input the list itself left unhandled is forwarded, and only when an owner has
			// been set.
			if (!e.Handled && this.Owner != null)
			{
				this.Owner.HandleKey(this, e);
			}
		}

		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			if (!e.Handled && this.Owner != null)
			{
				this.Owner.HandleMouseLeftButtonUp(this, e);
			}
		}

		/// <summary>
		/// A container copies ItemContainerStyle when one is set. Its Loaded hook finishes the
		/// setup once the generator has placed it.
		/// </summary>
		protected override System.Windows.DependencyObject GetContainerForItemOverride()
		{
			IntelliboxMenuItem item = new IntelliboxMenuItem();
			if (this.ItemContainerStyle != null)
			{
				item.Style = this.ItemContainerStyle;
			}

			item.Loaded += this.OnItemLoaded;

			return item;
		}

		private void OnItemLoaded(object sender, RoutedEventArgs e)
		{
			IntelliboxMenuItem container = sender as IntelliboxMenuItem;
			// The handler removes itself, so IsLast is computed once per container. For example,
			// with 4 items only the container at index 3 gets true.
			container.Loaded -= this.OnItemLoaded;
			container.IsLast = this.ItemContainerGenerator.IndexFromContainer(container) == (this.Items.Count - 1);
		}
	}

	public class IntelliboxMenuItem : ListBoxItem
	{
		public static readonly DependencyProperty IsLastProperty =
			DependencyProperty.Register("IsLast", typeof(bool), typeof(IntelliboxMenuItem), new PropertyMetadata(false));

		public Boolean IsLast
		{
			get
			{
				return (Boolean)GetValue(IsLastProperty);
			}
			set
			{
				SetValue(IsLastProperty, value);
			}
		}
	}
	/// <summary>
	/// Event arguments for IntelliboxMenu.
	/// </summary>
	public class IntelliboxMenuItemEventArgs : EventArgs
	{
		/// <summary>
		/// Selected IntelliboxMenuItem.
		/// </summary>
		public ContextMenuItem ContextMenuItem { get; set; }
	}
}
