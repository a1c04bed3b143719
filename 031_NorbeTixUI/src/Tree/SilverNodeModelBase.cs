/*
 * Abstract base for tree node view models that wrap a tree model of type TModel, which also serves
 * as the node's children. It exposes a label, an image URI, a checkbox flag and an icon style key,
 * and raises PropertyChanged for them. Style hooks return null or empty keys and IsSelectable
 * returns true until subclasses override them.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;

namespace NorbeTix.UI.Tree
{
	public abstract class SilverNodeModelBase<TModel> : ISilverNodeModel where TModel : ISilverTreeModel
	{
		protected SilverNodeModelBase(TModel model)
		{
			this.model = model;
		}

		TModel model;

		public TModel Model
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return model; }
		}

		string label;

		public virtual string Label
		{
			get
			{
				return this.label;
			}
			protected set
			{
				// Raises Label only on an actual change; only subclasses can set it.
				if (this.label == value)
					return;
				this.label = value;
				this.OnPropertyChanged("Label");
			}
		}

		string imageUri;

		public virtual string ImageURI
		{
			get { return imageUri; }
			set
			{
				if (this.imageUri == value)
					return;
				imageUri = value;
				this.OnPropertyChanged("ImageURI");
			}
		}

		bool showCheckBox = false;

		public bool ShowCheckBox
		{
			get { return showCheckBox; }
			set
			{
				// Raises notification on every set, even when the value is unchanged.
				showCheckBox = value;
				OnPropertyChanged("ShowCheckBox");
			}
		}

		private ISilverNodeModel m_Parent;

		public virtual ISilverNodeModel ParentNode
		{
			get { return m_Parent; }
			// The parent is stored without any change notification.
			set { m_Parent = value; }
		}

		public ISilverTreeModel Children
		{
			// Returns the same wrapped model as Model, so the model itself supplies the child
			// nodes.
			get { return model; }
		}

		public virtual Style Style
		{
			// Null means the node supplies no style of its own.
			get { return null; }
		}

		public virtual Style LeafStyle
		{
			get { return null; }
		}

		public virtual string StyleThemeKey
		{
			get { return string.Empty; }
		}

		public virtual string LeafStyleThemeKey
		{
			get
			{
				return string.Empty;
			}
		}

		string nodeIconStyleKey;
		public virtual string NodeIconStyleKey
		{
			get
			{
				return this.nodeIconStyleKey;
			}
			protected set
			{
				if (this.nodeIconStyleKey != value)
				{
					this.nodeIconStyleKey = value;
					this.OnPropertyChanged("NodeIconStyleKey");
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		public virtual bool IsSelectable
		{
			get { return true; }
		}
	}
}
