using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// The surface the data designer draws on: one diagram per declared data item, in order, with
	/// the validation issues the user chose to ignore. Each change raises the matching event, and a
	/// property change of a diagram is passed on with the diagram as sender.
	/// </summary>
	[Writable]
	public class DataDesignerSurface : INotifyPropertyChanged, IReadComplete, IIgnorableValidationSource
	{
		[WritableValue]
		private DataDiagram[] diagrams;

		[WritableValue]
		private IgnoredValidationList ignoredValidations;

		public DataDesignerSurface()
		{
		}

		/// <summary>
		/// The data the host of the surface offers, for mapping the declared inputs; set by the
		/// edit session and not stored.
		/// </summary>
		public Func<DataDescription[]> GetHostDataDescriptions { get; set; }

		public DataDiagram[] Diagrams
		{
			get { return diagrams ?? new DataDiagram[0]; }
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public event InputDataDiagramEventHandler DiagramAdded;
		public event InputDataDiagramEventHandler DiagramDeleted;
		public event InputDataDiagramEventHandler DiagramMovedUp;
		public event InputDataDiagramEventHandler DiagramMovedDown;
		public event InputDataDiagramEventHandler DiagramUpdated;
		public event InputDataDiagramEventHandler DiagramViewUpdated;
		public event IgnoreValidationEventHandler IgnoredIssueAdded;
		public event IgnoreValidationEventHandler IgnoredIssueRemoved;

		/// <summary>
		/// A stored copy; event handlers are not copied.
		/// </summary>
		public DataDesignerSurface Clone()
		{
			return WritableHelper.Clone(this);
		}

		/// <summary>
		/// Drops diagrams without a description or without a name.
		/// </summary>
		public DataDesignerSurface SanitizeDiagrams()
		{
			var kept = Diagrams.Where(d => d.DataDescription != null).ToList();
			var sanitized = kept.Select(d => d.DataDescription).SanitizeDataDescriptions().ToList();
			SetDiagrams(kept.Where(d => sanitized.Contains(d.DataDescription)));
			return this;
		}

		/// <summary>
		/// Renames diagrams whose name is already used earlier on the surface.
		/// </summary>
		public DataDesignerSurface FixDuplicatedNames()
		{
			Diagrams.Select(d => d.DataDescription).Where(dd => dd != null).FixDuplicatedNames().ToArray();
			return this;
		}

		public DataDescription[] GetDataDescriptions()
		{
			return Diagrams.Select(d => d.DataDescription).ToArray();
		}

		/// <summary>
		/// Makes the surface show exactly the given data: a diagram whose name is still there keeps
		/// its place on the surface and takes the new description, others are added or removed.
		/// </summary>
		public void RefreshDiagrams(DataDescription[] dataDescriptions)
		{
			SetDiagrams(BuildDiagrams(dataDescriptions));
		}

		/// <summary>
		/// The given data takes the place of the data on the surface.
		/// </summary>
		public void Replace(IEnumerable<DataDescription> dataDescriptions)
		{
			var oldDiagrams = Diagrams;
			var newDiagrams = BuildDiagrams(dataDescriptions);
			SetDiagrams(newDiagrams);
			foreach (var removed in oldDiagrams.Where(d => !newDiagrams.Contains(d)))
			{
				DiagramDeleted?.Invoke(this, new DataDiagramEventArgs(removed));
			}
			foreach (var diagram in newDiagrams)
			{
				if (oldDiagrams.Contains(diagram))
				{
					DiagramUpdated?.Invoke(this, new DataDiagramEventArgs(diagram));
				}
				else
				{
					DiagramAdded?.Invoke(this, new DataDiagramEventArgs(diagram));
				}
			}
		}

		/// <summary>
		/// Each given diagram takes the place of the diagram with the same name, or is added at
		/// the end.
		/// </summary>
		public void Replace(IEnumerable<DataDiagram> newDiagrams)
		{
			foreach (var newDiagram in newDiagrams ?? new DataDiagram[0])
			{
				var list = Diagrams.ToList();
				int index = list.FindIndex(d => d.DataDescription?.Name == newDiagram.DataDescription?.Name);
				if (index < 0)
				{
					AddDiagram(newDiagram);
					continue;
				}
				list[index] = newDiagram;
				SetDiagrams(list);
				DiagramUpdated?.Invoke(this, new DataDiagramEventArgs(newDiagram));
			}
		}

		public DataDiagram GetDiagram(string diagramId, bool throwError)
		{
			var diagram = Diagrams.FirstOrDefault(d => d.Id == diagramId);
			if (diagram == null && throwError)
			{
				throw new LoggedException($"Diagram with id '{diagramId}' is not found");
			}
			return diagram;
		}

		public void AddDiagram(DataDiagram diagram)
		{
			SetDiagrams(Diagrams.Concat(new[] { diagram }));
			DiagramAdded?.Invoke(this, new DataDiagramEventArgs(diagram));
		}

		public DataDiagram UpdateDiagramView(string diagramId, DiagramView view)
		{
			var diagram = GetDiagram(diagramId, true);
			diagram.SetView(view ?? new DiagramView());
			DiagramViewUpdated?.Invoke(this, new DataDiagramEventArgs(diagram));
			return diagram;
		}

		/// <summary>
		/// Sets the name, list flag and type of the diagram's description.
		/// </summary>
		public DataDiagram UpdateDiagram(string diagramId, DiagramUpdateData update)
		{
			var diagram = GetDiagram(diagramId, true);
			var dataDescription = diagram.DataDescription?.CloneData() ?? new DataDescription();
			dataDescription.Name = update.Name;
			dataDescription.IsList = update.IsList;
			if (update.Type != null)
			{
				dataDescription.Type = update.Type;
			}
			diagram.DataDescription = dataDescription;
			DiagramUpdated?.Invoke(this, new DataDiagramEventArgs(diagram));
			return diagram;
		}

		public void DeleteDiagram(string diagramId)
		{
			DeleteDiagrams(new[] { diagramId });
		}

		public void DeleteDiagrams(string[] diagramIds)
		{
			foreach (var diagramId in diagramIds ?? new string[0])
			{
				var diagram = GetDiagram(diagramId, false);
				if (diagram == null)
				{
					continue;
				}
				SetDiagrams(Diagrams.Where(d => d != diagram));
				DiagramDeleted?.Invoke(this, new DataDiagramEventArgs(diagram));
			}
		}

		/// <summary>
		/// Swaps the diagram with the one before it; the first diagram stays in place.
		/// </summary>
		public void MoveDiagramUp(string diagramId)
		{
			var list = Diagrams.ToList();
			int index = list.FindIndex(d => d.Id == diagramId);
			if (index <= 0)
			{
				return;
			}
			(list[index - 1], list[index]) = (list[index], list[index - 1]);
			SetDiagrams(list);
			DiagramMovedUp?.Invoke(this, new DataDiagramEventArgs(list[index - 1]));
		}

		/// <summary>
		/// Swaps the diagram with the one after it; the last diagram stays in place.
		/// </summary>
		/// <summary>
		/// Registers an input mapping editor for the value of one diagram and returns its context
		/// id; the host's data is what the value can be mapped from.
		/// </summary>
		public string GetEditDiagramMappingContextId(string diagramId)
		{
			DataDiagram diagram = GetDiagram(diagramId, true);
			Properties.IContextProvider provider = new Contexts.MappingConsumerContextProvider(new DiagramMappingWrapper(this, diagram));
			return Properties.ContextProviderRegistration.RegisterContext(provider);
		}

		/// <summary>
		/// Presents one diagram's data as the only input, so the mapping editor edits the diagram's
		/// InputMapping.
		/// </summary>
		private class DiagramMappingWrapper : IFlowStepWrapper
		{
			private readonly DataDesignerSurface surface;
			private readonly DataDiagram diagram;

			public DiagramMappingWrapper(DataDesignerSurface surface, DataDiagram diagram)
			{
				this.surface = surface;
				this.diagram = diagram;
			}

			public DataDescription[] InputData
			{
				get { return diagram.DataDescription == null ? new DataDescription[0] : new DataDescription[] { diagram.DataDescription }; }
			}

			public IInputMapping[] InputMapping
			{
				get { return diagram.InputMapping == null ? new IInputMapping[0] : new IInputMapping[] { diagram.InputMapping }; }
				set { diagram.InputMapping = (value ?? new IInputMapping[0]).FirstOrDefault(); }
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public AbstractFlowStep InnerStep
			{
				get { return null; }
			}

			public OutcomeScenarioData[] OutcomeScenarios
			{
				get { return null; }
			}

			public IOutputMapping[] OutputMapping
			{
				get { return null; }
				set { }
			}

			public DataDescription GetDataDescriptionForMapping(object rawMapping)
			{
				return null;
			}

			public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
			{
				return null;
			}

			public DataDescription[] GetDataDescriptionsForStep(TorveNor.Utilities.Data.DataDescriptionType dataDescriptionType)
			{
				return surface.GetHostDataDescriptions?.Invoke() ?? new DataDescription[0];
			}

			public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
			{
				return null;
			}
		}

		public void MoveDiagramDown(string diagramId)
		{
			var list = Diagrams.ToList();
			int index = list.FindIndex(d => d.Id == diagramId);
			if (index < 0 || index == list.Count - 1)
			{
				return;
			}
			(list[index + 1], list[index]) = (list[index], list[index + 1]);
			SetDiagrams(list);
			DiagramMovedDown?.Invoke(this, new DataDiagramEventArgs(list[index + 1]));
		}

		public IgnoredValidationList GetIgnoredValidations()
		{
			return ignoredValidations ?? (ignoredValidations = new IgnoredValidationList());
		}

		public void AddIgnoredIssue(ValidationIssue issue)
		{
			GetIgnoredValidations().AddIgnoredIssue(issue);
			IgnoredIssueAdded?.Invoke(this, new IgnoreValidationEventArgs(this, issue));
			TriggerValidationChanged();
		}

		public void RemoveIgnoredIssue(ValidationIssue issue)
		{
			GetIgnoredValidations().RemoveIgnoredIssue(issue);
			IgnoredIssueRemoved?.Invoke(this, new IgnoreValidationEventArgs(this, issue));
			TriggerValidationChanged();
		}

		public ValidationIssue[] GetValidationIssues()
		{
			return Diagrams.SelectMany(d => d.GetValidationIssues(this)).ToArray();
		}

		public void ReadComplete()
		{
			foreach (var diagram in Diagrams)
			{
				diagram.PropertyChanged -= OnDiagramPropertyChanged;
				diagram.PropertyChanged += OnDiagramPropertyChanged;
			}
		}

		/// <summary>
		/// A diagram keeps its place (and id) when a description with its name is given again.
		/// </summary>
		private DataDiagram[] BuildDiagrams(IEnumerable<DataDescription> dataDescriptions)
		{
			var result = new List<DataDiagram>();
			var last = Diagrams.LastOrDefault();
			foreach (var dataDescription in dataDescriptions ?? new DataDescription[0])
			{
				var existing = Diagrams.FirstOrDefault(d => d.DataDescription?.Name == dataDescription?.Name && !result.Contains(d));
				if (existing != null)
				{
					existing.DataDescription = dataDescription;
					result.Add(existing);
				}
				else
				{
					last = new DataDiagram(dataDescription, NextView(last));
					result.Add(last);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// A new diagram is placed to the right of the last one.
		/// </summary>
		private static DiagramView NextView(DataDiagram last)
		{
			var view = new DiagramView();
			if (last != null)
			{
				view.Left = last.Left + last.Width + view.Left;
				view.Top = last.Top;
			}
			return view;
		}

		private void SetDiagrams(IEnumerable<DataDiagram> newDiagrams)
		{
			var newArray = newDiagrams.ToArray();
			foreach (var diagram in Diagrams.Except(newArray))
			{
				diagram.PropertyChanged -= OnDiagramPropertyChanged;
			}
			diagrams = newArray;
			ReadComplete();
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Diagrams)));
		}

		private void TriggerValidationChanged()
		{
			foreach (var diagram in Diagrams)
			{
				diagram.TriggerValidationChanged();
			}
		}

		private void OnDiagramPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(sender, e);
		}
	}
}
