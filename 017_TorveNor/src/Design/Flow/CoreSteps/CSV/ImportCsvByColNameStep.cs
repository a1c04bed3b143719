/*
 * Configures a file-import step whose columns are chosen by header text rather than by position.
 * Reading NameMapping keeps the editable array in line with numberOfColumns and with the output
 * type's data descriptions. At run time, SetupMapping looks up each FileColumnName in the first
 * row and turns it into a positional ColumnMapping for the base ImportCsvStep. It then moves the
 * base start row to 2 so the header row is not imported as data. Validation replaces the base
 * checks on Mapping with checks on NameMapping.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
	[AutoRegisterStep("Import Excel or CSV by Column Names", "File Data", typeof(FileData), false, new string[] { "Data", "Excel & CSV" })]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
	[Writable]
	public class ImportCsvByColNameStep : ImportCsvStep
	{
		// The first line is kept and reading starts at row 1, so rows[0] is the header row that
		// ConvertNameMappingToIndexMapping searches.
		public ImportCsvByColNameStep()
		{
			ignoreFirstLine = false;
			base.StartOnRow = 1;
		}

		[PropertyClassification(new string[] { "Output Data" }, "Column Mapping", 2)]
		[PropertyHiddenByValue("OutputDataType", null, true)]
		[LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
		public NameColumnMapping[] NameMapping
		{
			// The first read builds blank entries. Later reads rebuild the array from the stored
			// one, so every read can change its length, order and names.
			get
			{
				if (nameMapping == null)
				{
					nameMapping = FillNameColumnMapping();
				}
				else
				{
					nameMapping = UpdateNameColumnMapping();
				}
				return nameMapping;
			}
			set
			{
				nameMapping = value;
				OnPropertyChanged("NameMapping");
			}
		}

		private NameColumnMapping[] UpdateNameColumnMapping()
		{
			if (nameMapping == null) return null;
			// Sorting by Order first means the renumbering below keeps the user's sequence even if
			// the stored array is out of order.
			Array.Sort(nameMapping, delegate(NameColumnMapping x, NameColumnMapping y) { return x.Order.CompareTo(y.Order); });

			DataDescription[] datadescrips = GetDataDescriptions();

			Type[] types = (datadescrips.Select(p => ((QuameVex)p.Type).ToNativeType()).Where(t => t != null)).ToArray();
			string[] names = datadescrips.Select(p => p.Name).ToArray();

			Int32 i = 0;
			List<NameColumnMapping> namecolMapping = new List<NameColumnMapping>();
			foreach (NameColumnMapping nameMap in nameMapping)
			{
				// Entries beyond numberOfColumns are dropped. With 3 stored entries and
				// numberOfColumns 2, only the first two survive.
				if ((i + 1) > numberOfColumns) break;

				string name = nameMap.Name;

				nameMap.PropertiesTypes = types;
				nameMap.NamesList = names;

				// A target name that is not among the current data descriptions is cleared, for
				// example after the output type changes.
				if (!names.Contains(name))
				{
					nameMap.Name = null;
				}
				else
				{
					nameMap.Name = name;
				}

				nameMap.Order = (++i);
				namecolMapping.Add(nameMap);
			}

			// Pads with blank entries. With 3 entries and numberOfColumns 5, two entries are added
			// with Order 4 and 5.
			while (namecolMapping.Count < numberOfColumns)
			{
				NameColumnMapping clmap = new NameColumnMapping();
				clmap.PropertiesTypes = types;
				clmap.NamesList = names;
				clmap.Name = null;
				clmap.Order = (++i);
				namecolMapping.Add(clmap);
			}

			return namecolMapping.ToArray();
		}

		private NameColumnMapping[] FillNameColumnMapping()
		{
			// With no output type there are no names to offer, so the result is an empty array
			// rather than blank entries.
			if (outputDataType == null) return new NameColumnMapping[0];

			List<NameColumnMapping> namecolMapping = new List<NameColumnMapping>();

			DataDescription[] datadescrips = GetDataDescriptions();
			string[] names = datadescrips.Select(p => p.Name).ToArray();
			Type[] types = (datadescrips.Select(p => ((QuameVex)p.Type).ToNativeType()).Where(t => t != null)).ToArray();
			for (int i = 0; i < numberOfColumns; i++)
			{
				NameColumnMapping map = new NameColumnMapping();
				map.NamesList = names;
				map.PropertiesTypes = types;
				map.Order = i + 1;
				map.Name = null;
				namecolMapping.Add(map);
			}

			return namecolMapping.ToArray();
		}


		#region Backend Code

		internal override void SetupMapping(StepStartData data, ExcelUtility.RowData[] rows)
		{
			Mapping = ConvertNameMappingToIndexMapping(data, rows);
		}

		internal override void SetupLoadFileProperties(StepStartData data)
		{
			ignoreFirstLine = false;
			
		}

		private ColumnMapping[] ConvertNameMappingToIndexMapping(StepStartData data, ExcelUtility.RowData[] rows)
		{
			// This needs at least one row. The first row is treated as the header.
			ExcelUtility.RowData headerRow = rows[0];

			List<ColumnMapping> mappings = new List<ColumnMapping>();

			foreach (NameColumnMapping column in nameMapping)
			{
				// Matches the exact cell text. If a header appears twice, the first occurrence
				// wins.
				int index = headerRow.Cells.ToList().IndexOf(column.FileColumnName);
				if (index != -1)
				{
					ColumnMapping cmap = new ColumnMapping();
					// Order is 1-based. With headers "Id","Name","Date", a FileColumnName of
					// "Date" gives index 2 and Order 3.
					cmap.Order = index + 1;
					column.CopyTo(cmap);
					mappings.Add(cmap);
				}
				else
				{
					// One unmatched header stops the whole mapping. No partial mapping is
					// returned.
					throw new BusinessRuleException("A specified column '" + column.FileColumnName + "' cannot be found and mapped.  Invalid input.");
				}
			}

			// Data starts below the header row, which was only needed for the lookup.
			base.StartOnRow = 2;
			return mappings.ToArray();
		}
		#endregion

		[PropertyHidden]
		public ColumnMapping[] Mapping
		{
			get { return base.Mapping; }
			set { base.Mapping = value; }
		}

		[PropertyHidden]
		public new Int32 StartOnRow 
		{ 
			get 
			{
				return 1;
			}
			set 
			{
				OnPropertyChanged("StartOnRow");
			} 
		}

		public override ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();

			ValidationIssue[] valIssues = base.GetValidationIssues();
			foreach (ValidationIssue i in valIssues)
			{
				if (i != null)
				{
					// Base issues about Mapping are left out because that array is built from
					// NameMapping at run time.
					if ((i.ReferenceProperty == null) || (!i.ReferenceProperty.Equals("Mapping")))
					{
						issues.Add(i);
					}
				}
			}

			// Reading NameMapping here also runs the fill or update logic of its getter.
			if ((this.NameMapping == null) || (NameMapping.Length == 0))
			{
				issues.Add(new ValidationIssue(this, "Column Mapping must be setup", string.Empty, BreakLevel.Fatal, "NameMapping"));
			}
			else
			{
				foreach (NameColumnMapping col in this.NameMapping)
				{
					// Only one issue is reported, however many entries lack a file column name.
					if (string.IsNullOrEmpty(col.FileColumnName))
					{
						issues.Add(new ValidationIssue(this, "Each Column Mapping must be configured", string.Empty, BreakLevel.Fatal, "NameMapping"));
						break;
					}
				}
			}
			
			return issues.ToArray();
		}

		[WritableValue]
		private NameColumnMapping[] nameMapping;
	}
}
