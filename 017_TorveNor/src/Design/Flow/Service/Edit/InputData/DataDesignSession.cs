/*
 * Holds an editable working copy of an entity's input data design, plus its output design where
 * the designer supports outputs, for one designer session. Init clones the surfaces from the
 * designer, records an initial rollback point and hooks change handlers. Edits then call
 * SetChanged and AddRollbackPoint, and both do nothing inside IgnoreChanges. Save writes sanitized
 * clones back through the designer, first registering a sample set provider if a sample set was
 * picked. Rollback and roll-forward swap in the surfaces from stored points after unregistering
 * cached diagram context providers, and Dispose unregisters and disposes every cached provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Concurrent;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	[Writable]
	[DataContract]
	public class DataDesignSession : IDisposable,
		IDesignerEditService<DataDesignSession>, IDesignerTrackChange
	{
		/// <summary>
		/// True only while IgnoreChanges runs its action, and while set, both SetChanged and
		/// AddRollbackPoint return without effect.
		/// </summary>
		private bool shouldIgnoreChanges;
		private readonly RollbackHandler<DataDesignSession> rollbackHandler;
		private DataDesignerChangeHandler inputChangeHandler;
		private DataDesignerChangeHandler outputChangeHandler;

		internal string InfoPanelContextId;
		internal string DiagramContextId;
		internal string DesignPatternContextId;
		private bool changed;

		/// <summary>
		/// Context providers registered for this session, keyed by context id and built with two
		/// ten-minute spans; Dispose and UnregisterAllDiagramContexts remove entries from
		/// ContextProviderRegistration as well as from this cache.
		/// </summary>
		internal TimeBoundCache<string, IContextProvider> ProvidersCache { get; } = new TimeBoundCache<string, IContextProvider>(TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(10));

		[WritableValue]
		internal DataDesignerSurface InputDesign { get; private set; }
		[WritableValue]
		internal DataDesignerSurface OutputDesign { get; private set; }
		internal IInputDataDesigner Designer { get; set; }
		internal Action SessionSaved { get; set; }
		internal MappingContext MappingContext { get; private set; }

		/// <summary>
		/// Sets only the new GUID session id and a rollback handler keyed by it; the other
		/// constructors call Init for everything else.
		/// </summary>
		public DataDesignSession()
		{
			SessionId = Guid.NewGuid().ToString();

			rollbackHandler = new RollbackHandler<DataDesignSession>(SessionId);
		}

		public DataDesignSession(MappingContext mappingContext) : this()
		{
			IInputDataDesigner designer = mappingContext.GetObject<IInputDataDesigner>(true);
			Init(mappingContext, designer);
		}

		public DataDesignSession(MappingContext mappingContext, DataDesignerContextAdaptor designer) : this()
		{
			Init(mappingContext, designer);
		}

		private void Init(MappingContext mappingContext, IInputDataDesigner designer)
		{
			this.MappingContext = mappingContext;
			this.Designer = designer;

			// Edits go to clones, so the designer's own surfaces change only when Save writes
			// back.
			InputDesign = designer.GetInputDataDesign().Clone();
			// Without IOutputDataDesigner, OutputDesign stays null and CanEditOutputData stays
			// false; GetSurface, HookAllEvents, UnhookAllEvents and OutputDiagrams all check that
			// flag before touching OutputDesign.
			if (designer is IOutputDataDesigner outputDataDesigner)
			{
				CanEditOutputData = true;
				OutputDesign = outputDataDesigner.GetOutputDataDesign().Clone();
			}

			Title = designer.GetInputDataDesignerTitle();
			Path = designer.GetEntityPath();

			// Recorded before the change handlers are hooked, with forceRollback false, so the
			// first point holds the freshly cloned surfaces.
			rollbackHandler.AddRollbackPoint(this, this, "Initial State", false);

			var context = this.MappingContext.GetObject();
			// The input column is shown only for centrally edited inputs on an IInputDataProvider
			// context, and the lambda fetches host data descriptions anew on each call.
			if (designer.GetEditInputsType() == EditInputsType.Centralized && context is IInputDataProvider)
			{
				ShowInputColumn = true;
				InputDesign.GetHostDataDescriptions = () => mappingContext.GetDataDescriptions(false);
			}

			if (context is ISampleSetConsumer sampleSetConsumer)
			{
				CanPickSampleSet = sampleSetConsumer.CanLoadSampleSet;
			}

			if (context is IElementRegistrationAware registrationAware)
			{
				this.ForRegistrationId = registrationAware.GetElementRegistration().ComponentRegistrationId;
			}

			// Both handlers are created even without output editing, but HookAllEvents hooks the
			// output one only when CanEditOutputData is true.
			inputChangeHandler = new DataDesignerChangeHandler(this, DataDesignerSurfaceType.Input);
			outputChangeHandler = new DataDesignerChangeHandler(this, DataDesignerSurfaceType.Output);
			HookAllEvents(this);
		}

		[DataMember]
		public bool ShowInputColumn { get; private set; }

		[DataMember]
		public bool CanPickSampleSet { get; private set; }

		[DataMember]
		[WritableValue]
		public string SampleSetId { get; set; }

		[DataMember]
		public string ForRegistrationId { get; private set; }

		[DataMember]
		public string SessionId { get; private set; }

		[DataMember]
		public string Title { get; private set; }

		[DataMember]
		public string[] Path { get; private set; }

		[DataMember]
		public bool CanEditOutputData { get; private set; }

		[DataMember]
		public DiagramDisplayData[] InputDiagrams
		{
			get
			{
				return DataDesignerHelper.GetDiagramDisplayData(InputDesign).ToArray();
			}
			// The assigned value is discarded; the array is rebuilt from InputDesign on every get.
			set
			{
			}
		}

		[DataMember]
		public DiagramDisplayData[] OutputDiagrams
		{
			get
			{
				// Returns an empty array instead of reading the null OutputDesign.
				if (CanEditOutputData)
				{
					return DataDesignerHelper.GetDiagramDisplayData(OutputDesign).ToArray();
				}
				else
				{
					return new DiagramDisplayData[0];
				}

			}
			set
			{
			}
		}

		internal DataDesignerSurface GetSurface(DataDesignerSurfaceType surfaceType)
		{
			// Input always returns InputDesign, Output throws NotSupportedException unless outputs
			// are editable, and any other value throws InvalidOperationException.
			switch (surfaceType)
			{
				case DataDesignerSurfaceType.Input:
					return InputDesign;
				case DataDesignerSurfaceType.Output:
					if (!CanEditOutputData)
					{
						throw new NotSupportedException("Entity doesn't support editing outputs");
					}

					return OutputDesign;
				default:
					throw new InvalidOperationException($"Unknown surface type: {surfaceType}");
			}
		}

		internal void Save()
		{
			// The changed flag is cleared before any write, and it stays cleared even if a later
			// save call throws.
			ResetChanged();
			// The sample set is applied only when an id was picked and the context object consumes
			// sample sets: a ReportSampleDataProvider for that id is added, then selected.
			if (!string.IsNullOrEmpty(SampleSetId) && MappingContext.GetObject() is ISampleSetConsumer sampleSetConsumer)
			{
				var reportSampleDataProvider = new ReportSampleDataProvider(SampleSetId);
				SampleSetHelper.AddSampleSetProvider(sampleSetConsumer, reportSampleDataProvider);
				sampleSetConsumer.SetSampleSet(SampleSetId);
			}
			// SanitizeDiagrams and FixDuplicatedNames run on a clone, not on the session's live
			// surface.
			Designer.SaveInputDataDesign(InputDesign.Clone().SanitizeDiagrams().FixDuplicatedNames());
			
			// Same test as CanEditOutputData in Init, so OutputDesign is non-null here for a
			// session built through Init.
			if (Designer is IOutputDataDesigner outputDataDesigner)
			{
				outputDataDesigner.SaveOutputDataDesign(OutputDesign.Clone().SanitizeDiagrams().FixDuplicatedNames());
			}
			SessionSaved?.Invoke();
		}

		internal ElementRegistration GetElementRegistration()
		{
			// Throws LoggedException when the context object isn't registration aware or returns
			// no registration.
			if (!(MappingContext.GetObject() is IElementRegistrationAware registrationAware))
			{
				throw new LoggedException("Session is not aware of Element Registration");
			}
			var registration = registrationAware.GetElementRegistration();
			if (registration == null)
			{
				throw new LoggedException("Element Registration is not retrieved");
			}
			return registration;
		}

		public void Dispose()
		{
			DesignPatternContextId = null;
			DiagramContextId = null;
			InfoPanelContextId = null;

			// Iterates a snapshot of the cache; each provider is unregistered by its cache key,
			// disposed if disposable, and the cache is emptied afterwards.
			foreach (var (key, provider) in ProvidersCache.ToArray())
			{
				ContextProviderRegistration.UnregisterProvider(key);

				if (provider is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			ProvidersCache.RemoveAll();

			ResetChanged();
			UnhookAllEvents(this);
		}

		public void HookAllEvents(DataDesignSession session)
		{
			inputChangeHandler.HookAllEvents(session.InputDesign);
			if (session.CanEditOutputData)
			{
				outputChangeHandler.HookAllEvents(session.OutputDesign);
			}
		}

		public void UnhookAllEvents(DataDesignSession session)
		{
			inputChangeHandler.UnhookAllEvents(session.InputDesign);
			if (session.CanEditOutputData)
			{
				outputChangeHandler.UnhookAllEvents(session.OutputDesign);
			}
		}

		public RollbackPoint[] GetRollForwardPoints()
		{
			return rollbackHandler.RollForwardPoints.ToArray();
		}

		public RollbackPoint[] GetRollBackPoints()
		{
			return rollbackHandler.RollbackPoints.ToArray();
		}

		/// <summary>
		/// Cached diagram contexts are dropped first because the surfaces they were built on are
		/// about to be replaced.
		/// </summary>
		public DataDesignSession RollbackToPoint(string rollbackName)
		{
			UnregisterAllDiagramContexts();

			// If the handler returns null, this is used, so the three assignments below keep the
			// current surfaces and sample set id, yet SetChanged still marks the session changed.
			var rollback = rollbackHandler.RollbackToPoint(this, this, rollbackName) ?? this;

			InputDesign = rollback.InputDesign;
			OutputDesign = rollback.OutputDesign;
			SampleSetId = rollback.SampleSetId;
			SetChanged();

			return this;
		}

		public DataDesignSession RollForward(string rollForwardName)
		{
			UnregisterAllDiagramContexts();

			var rollback = rollbackHandler.RollForwardToPoint(this, this, rollForwardName) ?? this;

			InputDesign = rollback.InputDesign;
			OutputDesign = rollback.OutputDesign;
			SampleSetId = rollback.SampleSetId;
			SetChanged();

			return this;
		}

		public bool IsChanged()
		{
			return changed;
		}

		public void ResetChanged()
		{
			changed = false;
		}

		public void SetChanged()
		{
			// Inside IgnoreChanges this is a no-op, so changes made there never mark the session.
			if (!shouldIgnoreChanges)
			{
				changed = true;
			}
		}

		internal void AddRollbackPoint(string eventName, bool forceRollback)
		{
			if (shouldIgnoreChanges) return;

			rollbackHandler.AddRollbackPoint(this, this, eventName, forceRollback);
		}

		/// <summary>
		/// Parses the string against the diagram's own DataDescription, triggers revalidation and
		/// marks the session changed, but records no rollback point.
		/// </summary>
		internal void SetConstantMappingValue(string diagramId, string value)
		{
			var diagram = InputDesign.GetDiagram(diagramId, true);
			diagram.InputMapping.SetInputMappingValueFromString(value, diagram.DataDescription);
			diagram.TriggerValidationChanged();
			SetChanged();
		}

		/// <summary>
		/// The flag is set to false afterwards, not restored, so a nested IgnoreChanges call ends
		/// suppression for the rest of the outer action.
		/// </summary>
		internal void IgnoreChanges(Action<DataDesignSession> action)
		{
			shouldIgnoreChanges = true;
			action(this);
			shouldIgnoreChanges = false;
		}

		internal void PickSampleSet(string reportId)
		{
			// The registration is fetched only for its EntityName, which names the rollback point
			// added at the end.
			var registration = ElementRegistrationUtils.Fetch(reportId, false, true);
			var dataDefinitions = SampleSetHelper.GetReportDataDefinitions(reportId)
				.Select(data => data.ToDataDescription());
			// The report's data definitions replace the input surface's data before the id is
			// stored; the forced rollback point then captures the replaced surface.
			InputDesign.Replace(dataDefinitions);
			SampleSetId = reportId;
			SetChanged();

			AddRollbackPoint($"Sample Set \"{registration.EntityName}\" is picked", true);
		}

		private void UnregisterAllDiagramContexts()
		{
			// Only entries whose key either diagram registrator recognizes are affected; each is
			// unregistered by its provider's ContextID and removed from the cache by key.
			var items = ProvidersCache.ToArray()
				.Where(item => DataDiagramContextRegistrator.IsRegistratorForContext(item.Key)
					|| ListViewDataDiagramContextProvider.IsRegistratorForContext(item.Key));
			foreach (var item in items)
			{
				ContextProviderRegistration.UnregisterProvider(item.Value.ContextID);
				ProvidersCache.Remove(item.Key);
			}
		}
	}
}
