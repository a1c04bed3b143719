using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// One data item drawn on a data designer surface: its data description and where it sits on
	/// the surface.
	/// </summary>
	[Writable]
	public class DataDiagram : INotifyPropertyChanged
	{
		[WritableValue]
		private string id;

		[WritableValue]
		private DataDescription dataDescription;

		[WritableValue]
		private double left;

		[WritableValue]
		private double top;

		[WritableValue]
		private double width;

		[WritableValue]
		private double height;

		[WritableValue]
		private int zIndex;

		/// <summary>
		/// Parameterless constructor for storage.
		/// </summary>
		public DataDiagram()
		{
			id = Guid.NewGuid().ToString();
		}

		public DataDiagram(DataDescription dataDescription, DiagramView view) : this()
		{
			this.dataDescription = dataDescription;
			SetView(view ?? new DiagramView());
		}

		[PropertyHidden]
		public string Id
		{
			get { return id; }
		}

		[PropertyHidden]
		public DataDescription DataDescription
		{
			get { return dataDescription; }
			set
			{
				dataDescription = value;
				OnPropertyChanged(nameof(DataDescription));
			}
		}

		[PropertyHidden]
		public double Left
		{
			get { return left; }
		}

		[PropertyHidden]
		public double Top
		{
			get { return top; }
		}

		[PropertyHidden]
		public double Width
		{
			get { return width; }
		}

		[PropertyHidden]
		public double Height
		{
			get { return height; }
		}

		[PropertyHidden]
		public int ZIndex
		{
			get { return zIndex; }
		}

		/// <summary>
		/// The host's mapping for the input this diagram declares; not stored with the diagram.
		/// </summary>
		[PropertyHidden]
		public IInputMapping InputMapping { get; set; }

		/// <summary>
		/// True when the declared type is a simple value type (text, number, date ...), which has no
		/// fields to show on the diagram.
		/// </summary>
		[PropertyHidden]
		public bool IsSimpleType
		{
			get { return dataDescription?.Type?.GetNativeType()?.IsSimpleType() ?? false; }
		}

		/// <summary>
		/// Issues of the description, a duplicated name on the same surface included; issues the
		/// surface ignores are marked ignored.
		/// </summary>
		public IEnumerable<ValidationIssue> GetValidationIssues(DataDesignerSurface surface)
		{
			if (dataDescription == null)
			{
				return new ValidationIssue[0];
			}
			return surface.ProcessValidationIssues(surface.GetDataDescriptions().GetValidationForItem(dataDescription));
		}

		/// <summary>
		/// Tells listeners that the validation of this diagram may have changed.
		/// </summary>
		public void TriggerValidationChanged()
		{
			OnPropertyChanged("__validation");
		}

		internal void SetView(DiagramView view)
		{
			left = view.Left;
			top = view.Top;
			width = view.Width;
			height = view.Height;
			zIndex = view.ZIndex;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
