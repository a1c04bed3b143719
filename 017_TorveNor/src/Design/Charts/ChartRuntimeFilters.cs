/*
 * Holds the user-adjustable settings for one chart: label and series metadata sets, a sort order
 * and a take-first count. It raises change notifications when these are edited. Instances come
 * from render data plus chart configuration, from named personalization pairs, or from both, where
 * the personalized values are merged over the data-derived defaults. Property setters set edit
 * flags and HasChanges through OnPropertyChanged. The builders mostly assign backing fields
 * directly, so those fields are filled without notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Filters;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Charts
{
	[Writable]
	[DataContract]
	public class ChartRuntimeFilters : System.ComponentModel.INotifyPropertyChanged, IPersonalizationValue
	{
		/// <summary>
		/// Set to true by every OnPropertyChanged call and never cleared inside this class.
		/// </summary>
		[PropertyHidden]
		public bool HasChanges { get; set; }

		[WritableValue]
		private string chartId;

		[WritableValue]
		private ChartType chartType;

		[PropertyHidden]
		public string ChartId
		{
			get => this.chartId;
			set => this.chartId = value;
		}

		[WritableValue]
		private ChartEntryMetadataSet labelMetadata = new ChartEntryMetadataSet(ChartMetadataBehavior.Label);
		
		[DataMember]
		[PropertyClassification(10, "Labels", new string[1] { "Appearance" })]
		[ChartEntryFilterEditor]
		public ChartEntryMetadataSet LabelMetadata
		{
			get => this.labelMetadata;
			// The new set is marked as edited on itself, so the value must not be null.
			set
			{
				this.labelMetadata = value;
				this.labelMetadata.HasEdits = true;
				this.OnPropertyChanged("LabelMetadata");
			}
		}

		[WritableValue]
		private ChartEntryMetadataSet seriesMetadata = new ChartEntryMetadataSet(ChartMetadataBehavior.Series);
		
		[DataMember]
		[PropertyClassification(20, "Series", new string[1] { "Appearance" })]
		[ChartEntryFilterEditor]
		public ChartEntryMetadataSet SeriesMetadata
		{
			get => this.seriesMetadata;
			set
			{
				this.seriesMetadata = value;
				this.seriesMetadata.HasEdits = true;
				this.OnPropertyChanged("SeriesMetadata");
			}
		}

		[WritableValue]
		private ChartSorting sorting;

		[PropertyHidden]
		public ChartSorting Sorting
		{
			get => this.sorting;
			// Writing the picker as well keeps Sorting and SortingPicker in step. This relies on
			// sortingPicker being non-null.
			set
			{
				this.sorting = value;
				this.sortingPicker.EnumValue = value;
				this.OnPropertyChanged("Sorting");
			}
		}

		[WritableValue]
		private EnumMatch sortingPicker = new EnumMatch
		{
			EnumType = typeof(ChartSorting),
			EnumValue = ChartSorting.None
		};

		[DataMember]
		[PropertyClassification(30, "Sorting", new string[1] { "Appearance" })]
		[PickStringFilterEditor]
		public EnumMatch SortingPicker
		{
			get => this.sortingPicker;
			// Goes through the Sorting setter, which writes the enum back into the new picker. So
			// one assignment raises notifications for both Sorting and SortingPicker.
			set
			{
				this.sortingPicker = value;
				this.Sorting = this.sortingPicker.GetEnumValue<ChartSorting>();
				this.SortingHasEdits = true;
				this.OnPropertyChanged("SortingPicker");
			}
		}

		[WritableValue]
		private CountFilterValue takeFirst = new CountFilterValue();

		[DataMember]
		[PropertyClassification(40, "Take First", new string[] { "Appearance" })]
		[CountFilterEditor]
		public CountFilterValue TakeFirst
		{
			get => this.takeFirst;
			set
			{
				this.takeFirst = value;
				this.TakeFirstHasEdits = true;
				this.OnPropertyChanged("TakeFirst");
			}
		}

		/// <summary>
		/// Returns the keys of visible entries in their input order.
		/// </summary>
		private static string[] GetVisibleKeys(ChartEntryMetadata[] metaData)
		{
			return metaData.Where(data => data.Visible).Select(data => data.Key).ToArray();
		}

		/// <summary>
		/// True when either metadata set holds at least one entry.
		/// </summary>
		public bool HasValues()
		{
			return this.LabelMetadata.Data.Length > 0 || this.SeriesMetadata.Data.Length > 0;
		}

		private static ChartRuntimeFilters GetFromData(ChartConfiguration config, ChartRenderData[] data)
		{
			string chartId = config.ChartId;

			// Builds one series entry per render datum, with its position as SortIndex. For
			// example, data keyed A and B gives SortIndex 0 and 1.
			ChartEntryMetadata[] seriesMetadata = data
				.Select((datum, i) => new ChartEntryMetadata()
				{
					Key = datum.Key,
					LabelText = datum.Key,
					Color = datum.Color,
					Behavior = ChartMetadataBehavior.Series,
					Visible = true,
					Type = ChartMetadataType.Dynamic,
					SortIndex = i,
					BackingDataTypeName = "number"
				}).ToArray();

			// Label values are flattened across all series, so the fallback index counts across
			// the whole flattened sequence. Two series of three values give indexes 0 to 5. A
			// value's own SortIndex wins unless it is -1. Label colors come from the
			// configuration, or an empty string when the label has none. Because SortIndex differs
			// by position, Distinct collapses repeated labels only if ChartEntryMetadata's
			// equality ignores it.
			ChartEntryMetadata[] labelMetadata = data
				.SelectMany(datum => datum.Value)
				.Select((value, i) => new ChartEntryMetadata()
				{
					Key = value.Label,
					LabelText = value.Label,
					Color = config.ColorsForLabels.GetValueOrDefault(value.Label, ""),
					Behavior = ChartMetadataBehavior.Label,
					Visible = true,
					Type = ChartMetadataType.Dynamic,
					SortIndex = value.SortIndex != -1 ? value.SortIndex : i,
					BackingDataTypeName = "number"
				})
				.Distinct()
				.ToArray();

			ChartEntryMetadataSet labelMetadataSet = new ChartEntryMetadataSet(ChartMetadataBehavior.Label, labelMetadata);
			// Whether label colors can be edited depends on the chart type.
			labelMetadataSet.CanConfigureColors = CanTypeConfigureEntryColors(config.ChartType);

			// Fields are assigned directly, so no events fire and the edit flags stay false.
			return new ChartRuntimeFilters()
			{
				ChartId = chartId,
				seriesMetadata = new ChartEntryMetadataSet(ChartMetadataBehavior.Series, seriesMetadata),
				labelMetadata = labelMetadataSet,
				sorting = config.Sorting,
				sortingPicker = new EnumMatch()
				{
					EnumType = typeof(ChartSorting),
					EnumValue = config.Sorting
				},
				takeFirst = new CountFilterValue()
				{
					Value = config.TakeFirstCount
				}
			};
		}

		/// <summary>
		/// Personalized values take precedence, and the data-derived filters fill in whatever
		/// personalization left unset.
		/// </summary>
		public static ChartRuntimeFilters GetFromDataAndPersonalization(ChartConfiguration config, ChartRenderData[] data, DataPair[] p12n)
		{
			var result = GetFromData(config, data);

			var fromPersonalization = GetFromPersonalization(p12n);

			if (fromPersonalization != null)
			{
				return Merge(fromPersonalization, result);
			}

			return result;
		}

		public static ChartRuntimeFilters GetFromPersonalization(DataPair[] personalizations)
		{
			var result = new ChartRuntimeFilters();

			// Names that match no case are ignored. A later pair with the same name overwrites an
			// earlier one.
			foreach (var personalization in personalizations)
			{
				switch (personalization.Name)
				{
					case CHART_SORTING:

						var enumMatch = personalization.OutputValue as EnumMatch;
						
						if (enumMatch == null) 
							continue;
						
						// SortingIsSet tells Merge to keep this sorting instead of the configured
						// one.
						result.Sorting = enumMatch.GetEnumValue<ChartSorting>();
						result.SortingIsSet = true;
						// This setter also sets SortingHasEdits and raises change events on the
						// new instance.
						result.SortingPicker = enumMatch;
						
						break;

					case CHART_TAKE_FIRST:
						
						var countValue = personalization.OutputValue as CountFilterValue;
						
						if (countValue == null) 
							break;
						
						// Assigned to the field, so TakeFirstHasEdits stays false here.
						result.takeFirst = countValue;
						break;

					case "Chart Label Metadata":
						
						var labelMeta = personalization.OutputValue as ChartEntryMetadataSet;

						if (labelMeta == null) 
							break;

						result.labelMetadata = labelMeta;
						break;

					case "Chart Series Metadata":

						var seriesMeta = personalization.OutputValue as ChartEntryMetadataSet;
						
						if (seriesMeta == null) 
							break;

						result.seriesMetadata = seriesMeta;
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Mutates and returns defined, folding derived metadata into defined's own sets.
		/// </summary>
		public static ChartRuntimeFilters Merge(ChartRuntimeFilters defined, ChartRuntimeFilters derived)
		{
			defined.LabelMetadata.Merge(derived.LabelMetadata);
			defined.SeriesMetadata.Merge(derived.SeriesMetadata);
			
			// if the defined sorting was actually changed by the user, keep it over the derived result 
			defined.sorting = defined.SortingIsSet ? defined.sorting : derived.sorting;
			defined.sortingPicker = defined.SortingIsSet ? defined.sortingPicker : derived.sortingPicker;
			// A take-first count whose Value is null falls back to the derived one, which is the
			// configuration's TakeFirstCount.
			defined.takeFirst = defined.takeFirst.Value.HasValue ? defined.takeFirst : derived.takeFirst;
			
			return defined;
		}
		#region INotify
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each notification also marks the instance as changed.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			this.HasChanges = true;
		}
		#endregion

		public PersonalizationArea Area => PersonalizationArea.DataFilters;

		[DataMember]
		[WritableValue]
		[PropertyHidden]
		public PersonalizationScopeDef PersonalizationScope { get; set; }
		
		[DataMember]
		[WritableValue]
		[PropertyHidden]
		public bool Stored { get; set; }
		
		[DataMember]
		[WritableValue]
		[PropertyHidden]
		public bool SortingHasEdits { get; set; }

		/// <summary>
		/// Lacks DataMember, so it is not part of the data contract. Only GetFromPersonalization
		/// sets it.
		/// </summary>
		[PropertyHidden]
		public bool SortingIsSet { get; set; }

		[DataMember]
		[WritableValue]
		[PropertyHidden]
		public bool TakeFirstHasEdits { get; set; }
		
		/// <summary>
		/// Matched against DataPair.Name when reading personalization.
		/// </summary>
		public const string CHART_SORTING = "Chart Sorting";
		public const string CHART_TAKE_FIRST = "Chart TakeFirst";
		
		/// <summary>
		/// Areas, Bubbles, Bullet, Dots and Lines return false, and every other type returns true.
		/// </summary>
		public static bool CanTypeConfigureEntryColors(ChartType type) =>
			type switch
			{
				ChartType.Areas => false,
				ChartType.Bubbles => false,
				ChartType.Bullet => false,
				ChartType.Dots => false,
				ChartType.Lines => false,
				_ => true
			};
	}
}
